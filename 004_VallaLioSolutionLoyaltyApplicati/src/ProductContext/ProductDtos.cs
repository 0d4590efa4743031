/*
 * Carries products and product groups to and from the product service; a product points to its
 * group and optionally to a parent product, and groups nest through ParentProductGroupId and the
 * ChildProductGroup list.
 */
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.ProductContext
{
    public class ProductDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public int ProductGroupId { get; set; }
        public int? ParentProductId { get; set; }
    }

    /// <summary>A product group; ChildProductGroup holds its subgroups.</summary>
    public class ProductGroupDto
    {
        public ProductGroupDto()
        {
            // Starts as an empty list, so a new group's subgroups can be added without a null
            // check.
            ChildProductGroup = new List<ProductGroupDto>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentProductGroupId { get; set; }
        public ICollection<ProductGroupDto> ChildProductGroup { get; set; }
    }
}
