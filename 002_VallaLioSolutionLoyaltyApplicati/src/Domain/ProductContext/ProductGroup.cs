using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ProductContext
{
    /// <summary>A group of products in a tree of groups.</summary>
    public class ProductGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentProductGroupId { get; set; }
        public virtual ProductGroup ParentProductGroup { get; set; }
        public virtual ICollection<ProductGroup> SubGroups { get; set; }
    }
}
