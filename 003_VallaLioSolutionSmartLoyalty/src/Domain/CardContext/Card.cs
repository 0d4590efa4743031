/*
 * A loyalty card row that CardService finds by Number, treats as inactive once DeactivatedDate is
 * set, and refuses to hand out again while CustomerCard or CardPendingAffiliate is set.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CardContext
{
    /// <summary>A loyalty card, issued by a branch office; assigned to a customer (CustomerCard) or pending affiliation (CardPendingAffiliate), both sharing its key.</summary>
    public class Card
    {
        /// <summary>
        /// Each new instance gets its own key when it is built, so a card is keyed before it is
        /// added to the context.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Number { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        /// <summary>
        /// GetCard with onlyActive returns null once this is set; DeactivateCustomerPendingCard
        /// sets it together with DeactivateNote.
        /// </summary>
        public DateTimeOffset? DeactivatedDate { get; set; }
        public string DeactivateNote { get; set; }
        public string Holder { get; set; }
        public DateTime ValidSince { get; set; }
        public DateTime? ValidTo { get; set; }
        public string VerifyCode { get; set; }
        /// <summary>
        /// CardService.ActivateCardForExchange sets this only when the given document matches the
        /// card's customer.
        /// </summary>
        public bool ExchangeActivated { get; set; }
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public virtual CustomerCard CustomerCard { get; set; }
        public virtual CardPendingAffiliate CardPendingAffiliate { get; set; }
    }
}
