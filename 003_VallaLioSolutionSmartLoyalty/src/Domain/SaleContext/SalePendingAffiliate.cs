using System;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>The points of a sale made with a card pending affiliation; shares the sale's key.</summary>
    public class SalePendingAffiliate
    {
        public int Id { get; set; }
        public virtual Sale Sale { get; set; }
        public Guid CardPendingAffiliateId { get; set; }
        public virtual CardPendingAffiliate CardPendingAffiliate { get; set; }
        public int Points { get; set; }
        public DateTimeOffset? InvalidatedDate { get; set; }
    }
}
