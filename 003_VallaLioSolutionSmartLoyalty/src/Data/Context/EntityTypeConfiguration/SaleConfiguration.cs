/*
 * Entity Framework mapping for Sale that sets up its optional one-to-one link to a pending
 * affiliate record.
 */
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class SaleConfiguration : EntityTypeConfiguration<Sale>
    {
        public SaleConfiguration()
            : base()
        {
            // A Sale may have no pending affiliate, but each pending affiliate must belong to
            // exactly one Sale and shares its key.
            HasOptional(u => u.SalePendingAffiliate)
                .WithRequired(c => c.Sale);
        }
    }
}
