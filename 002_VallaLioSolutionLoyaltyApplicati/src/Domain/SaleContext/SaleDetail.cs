using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>An article sold in a sale, possibly as part of a promotion.</summary>
    public class SaleDetail
    {
        public int Id { get; set; }
        public int SaleId { get; set; }
        public virtual Sale Sale { get; set; }
        public Guid? SalePromotionId { get; set; }
        public virtual SalePromotion SalePromotion { get; set; }
        public int ArticleId { get; set; }
        public int Amount { get; set; }
        public string PosArticleRef { get; set; }
    }
}
