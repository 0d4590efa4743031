using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext
{
    /// <summary>A product; an article stored in its own table (table per type).</summary>
    public class Product : Article
    {
        public int? ParentProductId { get; set; }
        public virtual Product ParentProduct { get; set; }
        public virtual ICollection<Product> RetailingProducts { get; set; }
        public int ProductGroupId { get; set; }
        public virtual ProductGroup ProductGroup { get; set; }
        public int Points { get; set; }
        public int WeightGrams { get; set; }
    }
}
