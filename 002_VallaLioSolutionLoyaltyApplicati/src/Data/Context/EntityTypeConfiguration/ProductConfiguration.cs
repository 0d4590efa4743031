/*
 * Lets a Product optionally point at a parent Product through ParentProductId, with
 * RetailingProducts holding the products that point back at it.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;

    public class ProductConfiguration : EntityTypeConfiguration<Product>
    {
        public ProductConfiguration()
        {
            this.HasOptional(s => s.ParentProduct).WithMany(s => s.RetailingProducts).HasForeignKey(s => s.ParentProductId);
        }
    }
}
