using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>A group of articles of a promotion, taken in the given amount at the unit price.</summary>
    public class PromotionGroup
    {
        public int Id { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
        public int Amount { get; set; }
        public decimal UnitPrice { get; set; }
        public virtual ICollection<PromotionDetail> Details { get; set; }
    }
}
