/*
 * Links one product, by ProductId, to one promotion group. PromotionService builds these from a
 * PromotionDto's group details and sets only ProductId, leaving the group link to the group's
 * Details collection.
 */
using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext
{
    /// <summary>A product of a promotion group.</summary>
    public class PromotionDetail
    {
        public int Id { get; set; }
        public int PromotionGroupId { get; set; }
        public virtual PromotionGroup PromotionGroup { get; set; }
        public int ProductId { get; set; }
        public virtual Product Product { get; set; }
    }
}
