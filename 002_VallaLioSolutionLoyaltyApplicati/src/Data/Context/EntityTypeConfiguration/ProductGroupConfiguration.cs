/*
 * Builds the ProductGroup hierarchy: ParentProductGroupId optionally links a group to its parent,
 * and SubGroups collects the groups under it; a null parent marks a root.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;

    public class ProductGroupConfiguration : EntityTypeConfiguration<ProductGroup>
    {
        public ProductGroupConfiguration()
        {
            this.HasOptional(s => s.ParentProductGroup).WithMany(s => s.SubGroups).HasForeignKey(s => s.ParentProductGroupId);
        }
    }
}
