/*
 * Maps a one-to-zero-or-one link in which every CustomerCard must reference a Card, and each Card
 * has at most one CustomerCard.
 */
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class CustomerCardConfiguration : EntityTypeConfiguration<CustomerCard>
    {
        public CustomerCardConfiguration()
        {
            this.HasRequired(p => p.Card).WithOptional(b => b.CustomerCard);
        }
    }
}
