/*
 * Puts one article, by ArticleId, into one promotion group; PromotionService.Apply deletes and
 * recreates every detail of a promotion whenever the promotion is modified.
 */
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>An article of a promotion group.</summary>
    public class PromotionDetail
    {
        public int Id { get; set; }
        public int PromotionGroupId { get; set; }
        public virtual PromotionGroup PromotionGroup { get; set; }
        public int ArticleId { get; set; }
        public virtual Article Article { get; set; }
    }
}
