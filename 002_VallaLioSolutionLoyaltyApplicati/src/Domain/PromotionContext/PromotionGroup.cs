using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext
{
    /// <summary>A group of products of a promotion, at the unit price.</summary>
    public class PromotionGroup
    {
        public int Id { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
        public decimal UnitPrice { get; set; }
        public virtual ICollection<PromotionDetail> Details { get; set; }
    }
}
