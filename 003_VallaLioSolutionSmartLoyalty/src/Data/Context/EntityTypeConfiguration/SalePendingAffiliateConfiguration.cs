/*
 * Maps a one-to-zero-or-one link in which every SalePendingAffiliate must have a Sale, and a Sale
 * holds at most one SalePendingAffiliate.
 */
using System.Data.Entity.ModelConfiguration;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class SalePendingAffiliateConfiguration: EntityTypeConfiguration<SalePendingAffiliate>
    {
        public SalePendingAffiliateConfiguration()
        {
            this.HasRequired(u => u.Sale).WithOptional(c => c.SalePendingAffiliate);
        }
    }
}
