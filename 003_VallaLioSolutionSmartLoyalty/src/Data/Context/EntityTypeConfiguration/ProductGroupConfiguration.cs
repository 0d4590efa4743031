/*
 * Builds a ProductGroup tree in which ParentProductGroupId optionally points to a parent group,
 * and that group's child groups are collected in SubGroups.
 */
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class ProductGroupConfiguration : EntityTypeConfiguration<ProductGroup>
    {
        public ProductGroupConfiguration()
        {
            this.HasOptional(s => s.ParentProductGroup).WithMany(s => s.SubGroups).HasForeignKey(s => s.ParentProductGroupId);
        }
    }
}
