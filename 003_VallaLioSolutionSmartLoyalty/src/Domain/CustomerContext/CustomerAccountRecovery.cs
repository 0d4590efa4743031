/*
 * Stores one recovery request with the card, document and email given, its state, a block flag,
 * and its request and resolution dates.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A request to recover the account of the customer that holds CardNumber (StateCode: CodeConst.AccountRecoveryState).</summary>
    public class CustomerAccountRecovery
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string Email { get; set; }
        public string StateCode { get; set; }
        /// <summary>
        /// CustomerService.Resolve checks this flag before the state, so a blocked request cannot
        /// be accepted or discarded until it is unblocked.
        /// </summary>
        public bool Blocked { get; set; }
        public DateTimeOffset RequestDate { get; set; }
        public DateTimeOffset? ResolvedDate { get; set; }
        public string Note { get; set; }
    }
}
