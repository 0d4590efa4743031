using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>The points of a sale made for no registered customer; shares the sale's key.</summary>
    public class SalePendingAffiliate
    {
        public int Id { get; set; }
        public virtual Sale Sale { get; set; }
        public int Points { get; set; }
        public DateTimeOffset? InvalidatedDate { get; set; }
    }
}
