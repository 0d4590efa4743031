using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>An article of a franchise group's point of sale; ArticleId is null while it is linked to no loyalty article.</summary>
    public class Orphan
    {
        public int Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public int FranchiseArticleId { get; set; }
        public string Description { get; set; }
        public int? ArticleId { get; set; }
    }
}
