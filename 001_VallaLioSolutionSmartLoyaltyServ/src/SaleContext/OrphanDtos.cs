using System;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleContext
{
    /// <summary>An article of a franchise group's point of sale that is linked to no loyalty article.</summary>
    public class OrphanDto
    {
        public int Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public int FranchiseArticleId { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The loyalty article that a franchise group's article stands for.</summary>
    public class OrphanPatchedDto
    {
        public int Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public int FranchiseArticleId { get; set; }
        public int ArticleId { get; set; }
        public DateTimeOffset PatchedDate { get; set; }
    }
}
