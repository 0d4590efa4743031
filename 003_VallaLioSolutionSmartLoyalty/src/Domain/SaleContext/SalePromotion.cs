using System;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>A promotion taken in a sale; its key comes from the point of sale.</summary>
    public class SalePromotion
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int SaleId { get; set; }
        public virtual Sale Sale { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
    }
}
