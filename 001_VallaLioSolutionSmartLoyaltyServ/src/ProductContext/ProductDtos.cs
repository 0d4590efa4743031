/*
 * Carries products, articles and product groups. A ProductDto points to its group by
 * ProductGroupId, and a ProductGroupDto points up by a nullable ParentProductGroupId and holds its
 * subgroups, so groups can form a tree whose roots have no parent.
 */
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.ProductContext
{
    public class ProductDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ProductGroupId { get; set; }
        public int Points { get; set; }
        public int WeightGrams { get; set; }
    }

    public class ArticleDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ProductGroupDto
    {
        /// <summary>
        /// Starts ChildProductGroup as an empty list, so a new group can take children without a
        /// null check.
        /// </summary>
        public ProductGroupDto()
        {
            ChildProductGroup = new List<ProductGroupDto>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentProductGroupId { get; set; }
        /// <summary>The subgroups, filled by QueryProductGroup when it builds the tree.</summary>
        public ICollection<ProductGroupDto> ChildProductGroup { get; set; }
    }
}
