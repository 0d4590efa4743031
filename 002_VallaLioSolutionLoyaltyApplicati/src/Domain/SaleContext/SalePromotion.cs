using System;
using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>A promotion taken in a sale; its key comes from the point of sale.</summary>
    public class SalePromotion
    {
        public Guid Id { get; set; }
        public int SaleId { get; set; }
        public virtual Sale Sale { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
    }
}
