/*
 * Records one customer's opt-out request: its reason, UidCode and UidSerie, and when it was
 * requested.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>An opt-out request of a customer.</summary>
    public class CustomerUnsubscription
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string Reason { get; set; }
        public DateTimeOffset RequestDate { get; set; }
        /// <summary>
        /// Nullable, unlike RequestDate; CanceledDate below is nullable as well.
        /// </summary>
        public DateTimeOffset? ProcessedDate { get; set; }
        public DateTimeOffset? CanceledDate { get; set; }
    }
}
