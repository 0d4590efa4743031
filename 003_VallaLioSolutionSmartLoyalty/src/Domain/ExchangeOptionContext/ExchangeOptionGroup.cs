using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext
{
    /// <summary>A group of articles of an exchange option, taken in the given amount.</summary>
    public class ExchangeOptionGroup
    {
        public int Id { get; set; }
        public int ExchangeOptionId { get; set; }
        public virtual ExchangeOption ExchangeOption { get; set; }
        public int Amount { get; set; }
        public virtual ICollection<ExchangeOptionDetail> Details { get; set; }
    }
}
