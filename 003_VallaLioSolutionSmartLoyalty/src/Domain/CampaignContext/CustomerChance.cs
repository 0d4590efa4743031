/*
 * A customer's hold on a chance, active from ActivatedDate until InvalidatedDate is set;
 * ExchangeService.InvalidateExchange sets it on each chance whose ExchangeId is the exchange being
 * invalidated.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>A chance a customer holds: won, or taken in an exchange (ExchangeId).</summary>
    public class CustomerChance
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public int ChanceId { get; set; }
        public virtual Chance Chance { get; set; }
        public int? ExchangeId { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public DateTimeOffset? InvalidatedDate { get; set; }
    }
}
