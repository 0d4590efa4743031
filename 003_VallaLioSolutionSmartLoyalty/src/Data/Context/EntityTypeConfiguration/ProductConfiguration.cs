/*
 * Maps Product to a table named exactly after the class, and links each Product to an optional
 * ParentProduct whose children appear in RetailingProducts.
 */
using VallaLio.Seed.Helper;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class ProductConfiguration : EntityTypeConfiguration<Product>
    {
        public ProductConfiguration()
        {
            ToTable(typeof(Product).Name);
            this.HasOptional(s => s.ParentProduct).WithMany(s => s.RetailingProducts).HasForeignKey(s => s.ParentProductId);
        }
    }
}
