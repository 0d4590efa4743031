using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext
{
    /// <summary>What customers may take for their points; on offer from ActivatedDate, within the valid dates.</summary>
    public class ExchangeOptionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
    }
}
