/*
 * Maps a one-to-zero-or-one link in which each CardPendingAffiliate must have a Card, and a Card
 * holds at most one CardPendingAffiliate.
 */
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class CardPendingAffiliateConfiguration : EntityTypeConfiguration<CardPendingAffiliate>
    {
        public CardPendingAffiliateConfiguration()
        {
            this.HasRequired(p => p.Card).WithOptional(b => b.CardPendingAffiliate);
        }
    }
}
