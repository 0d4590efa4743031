/*
 * Entity Framework fluent mapping that sets up a one-to-zero-or-one relationship between Sale and
 * SalePendingAffiliate.
 */
using System.Data.Entity.ModelConfiguration;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;

namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    internal class SaleConfiguration : EntityTypeConfiguration<Sale>
    {
        public SaleConfiguration()
        {
            // A Sale may lack a SalePendingAffiliate, but each SalePendingAffiliate needs a Sale
            // and uses the Sale's key as its own.
            HasOptional(u => u.SalePendingAffiliate).WithRequired(c => c.Sale);
        }

    }
}
