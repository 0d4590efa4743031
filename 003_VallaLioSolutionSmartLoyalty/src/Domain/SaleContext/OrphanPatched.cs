using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>The loyalty article recorded for a franchise group's article.</summary>
    public class OrphanPatched
    {
        public int Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public int FranchiseArticleId { get; set; }
        public int ArticleId { get; set; }
        public DateTimeOffset PatchedDate { get; set; }
    }
}
