using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CardContext
{
    /// <summary>Points held for a pending card until its holder becomes a customer.</summary>
    public class CardPendingAffiliatePoints
    {
        public int Id { get; set; }
        public Guid CardPendingAffiliateId { get; set; }
        public virtual CardPendingAffiliate CardPendingAffiliate { get; set; }
        public int Points { get; set; }
        public string Description { get; set; }
        public DateTimeOffset LogDate { get; set; }
        public DateTimeOffset? InvalidatedDate { get; set; }
    }
}
