/*
 * Product entity: the points a product carries, the group it belongs to, and an optional parent
 * product whose RetailingProducts lists the products that retail it.
 */
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ProductContext
{
    /// <summary>A product, possibly sold in retail units of a parent product.</summary>
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public int? ParentProductId { get; set; }
        public virtual Product ParentProduct { get; set; }
        public virtual ICollection<Product> RetailingProducts { get; set; }
        public int ProductGroupId { get; set; }
        public virtual ProductGroup ProductGroup { get; set; }
    }
}
