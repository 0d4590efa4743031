/*
 * Holds the programme's business rules as static read-only BusinessRuleItem values, each built
 * once from a code string and an English message and not reassigned afterwards. Services raise a
 * rule by calling NewBusinessException on its item: CalendarService does so with
 * CalendarDateExists, and CampaignService with CampaignNotExists, CustomerNotExists and
 * ChanceNotExists. Each code string spells its field name exactly. Renaming a field therefore
 * leaves the code that callers receive unchanged unless the string is edited too, and editing the
 * string changes what callers must match on.
 */
using VallaLio.Seed.CodeTable;

namespace VallaLio.Solution.SmartLoyalty.Code
{
    /// <summary>
    /// Business rules of the SmartLoyalty programme: each item carries the code and the message that
    /// callers receive when the rule is broken (NewBusinessException).
    /// </summary>
    public static class BusinessRulesCode
    {
        public static readonly BusinessRuleItem LocationNotExists = new BusinessRuleItem("LocationNotExists", "The location does not exist.");
        public static readonly BusinessRuleItem LocationCodeExists = new BusinessRuleItem("LocationCodeExists", "Another location has this code.");
        /// <summary>
        /// One code stands for two distinct failures: a parent id with no location, and a parent
        /// lying in the location's own subtree, which would make a cycle. A caller cannot tell the
        /// two apart from the code alone.
        /// </summary>
        public static readonly BusinessRuleItem LocationParentInvalid = new BusinessRuleItem("LocationParentInvalid", "The parent location does not exist or lies under the location itself.");
        /// <summary>
        /// Raised by CalendarService.AddCalendar when a stored row falls anywhere on the new date's
        /// day, from midnight up to but not including the next midnight. For example, a new entry
        /// at two o'clock is refused if a midnight entry of the same day exists, whatever the types
        /// of the two entries.
        /// </summary>
        public static readonly BusinessRuleItem CalendarDateExists = new BusinessRuleItem("CalendarDateExists", "The day is already in the calendar.");
        /// <summary>
        /// Names an infrastructure failure rather than a domain condition, yet it is built and
        /// raised the same way as the rules around it.
        /// </summary>
        public static readonly BusinessRuleItem FailedConnectDatabase = new BusinessRuleItem("FailedConnectDatabase", "The database could not be reached.");
        public static readonly BusinessRuleItem CardNotExists = new BusinessRuleItem("CardNotExists", "The card does not exist.");
        public static readonly BusinessRuleItem DeactivatedCard = new BusinessRuleItem("DeactivatedCard", "The card is deactivated.");
        public static readonly BusinessRuleItem CardAlreadyAssigned = new BusinessRuleItem("CardAlreadyAssigned", "The card is already assigned to a customer.");
        /// <summary>
        /// The code text carries the spelling AllReady exactly as the field does, and that exact
        /// string is what callers receive.
        /// </summary>
        public static readonly BusinessRuleItem CustomerAllReadyActive = new BusinessRuleItem("CustomerAllReadyActive", "The customer is already active.");
        public static readonly BusinessRuleItem CustomerExists = new BusinessRuleItem("CustomerExists", "The customer already exists.");
        public static readonly BusinessRuleItem PendingCustomerNotExists = new BusinessRuleItem("PendingCustomerNotExists", "There is no pending customer.");
        /// <summary>
        /// Refuses a second pending card affiliation for a customer.
        /// PendingCustomerExistsAndDataInVigency and PendingCustomerDataExpired split on whether
        /// the pending data is still in force.
        /// </summary>
        public static readonly BusinessRuleItem PendingCustomerExists = new BusinessRuleItem("PendingCustomerExists", "A pending card affiliation already exists for the customer.");
        public static readonly BusinessRuleItem PendingCustomerExistsAndDataInVigency = new BusinessRuleItem("PendingCustomerExistsAndDataInVigency", "The pending customer's data is still in force.");
        public static readonly BusinessRuleItem NotYetSubscribed = new BusinessRuleItem("NotYetSubscribed", "The customer is not yet subscribed.");
        public static readonly BusinessRuleItem ProductNotExists = new BusinessRuleItem("ProductNotExists", "The product does not exist.");
        public static readonly BusinessRuleItem ProductGroupNotExists = new BusinessRuleItem("ProductGroupNotExists", "The product group does not exist.");
        public static readonly BusinessRuleItem PromotionNotExists = new BusinessRuleItem("PromotionNotExists", "The promotion does not exist.");
        public static readonly BusinessRuleItem ExchangeOptionNotExists = new BusinessRuleItem("ExchangeOptionNotExists", "The exchange option does not exist.");
        public static readonly BusinessRuleItem SaleNotExists = new BusinessRuleItem("SaleNotExists", "The sale does not exist.");
        public static readonly BusinessRuleItem SaleAlreadyInvalidated = new BusinessRuleItem("SaleAlreadyInvalidated", "The sale is already invalidated.");
        public static readonly BusinessRuleItem ExchangeNotExists = new BusinessRuleItem("ExchangeNotExists", "The exchange does not exist.");
        public static readonly BusinessRuleItem ExchangeAlreadyInvalidated = new BusinessRuleItem("ExchangeAlreadyInvalidated", "The exchange is already invalidated.");
        /// <summary>
        /// Its message covers both a missing and an inactive option, which overlaps
        /// ExchangeOptionNotExists; that item names only the missing case.
        /// </summary>
        public static readonly BusinessRuleItem ExchangeOptionNotActive = new BusinessRuleItem("ExchangeOptionNotActive", "The exchange option does not exist or is not active.");
        public static readonly BusinessRuleItem InsufficientPoints = new BusinessRuleItem("InsufficientPoints", "The customer does not have enough points.");
        public static readonly BusinessRuleItem RegionCodeExists = new BusinessRuleItem("RegionCodeExists", "A region with this code already exists.");
        public static readonly BusinessRuleItem RegionNotExists = new BusinessRuleItem("RegionNotExists", "The region does not exist.");
        public static readonly BusinessRuleItem LocationInOtherRegion = new BusinessRuleItem("LocationInOtherRegion", "The location already belongs to another region.");
        /// <summary>
        /// Raised by CampaignService.DoChancesExchange when no customer has the given id, before
        /// any exchange or chance is written.
        /// </summary>
        public static readonly BusinessRuleItem CustomerNotExists = new BusinessRuleItem("CustomerNotExists", "The customer does not exist.");
        public static readonly BusinessRuleItem NotCustomerForUid = new BusinessRuleItem("NotCustomerForUid", "The card is not a card of the customer with this document.");
        public static readonly BusinessRuleItem PendingCustomerDataExpired = new BusinessRuleItem("PendingCustomerDataExpired", "The data of the pending sign-up is no longer in force.");
        public static readonly BusinessRuleItem PendingCardAlreadyAffiliated = new BusinessRuleItem("PendingCardAlreadyAffiliated", "The pending card is already tied to a customer.");
        public static readonly BusinessRuleItem MovementsNotExists = new BusinessRuleItem("MovementsNotExists", "The customer has no movements.");
        public static readonly BusinessRuleItem UnsubscriptionNotExists = new BusinessRuleItem("UnsubscriptionNotExists", "The unsubscription does not exist.");
        public static readonly BusinessRuleItem UnsubscriptionNotInVigency = new BusinessRuleItem("UnsubscriptionNotInVigency", "The unsubscription can no longer be canceled.");
        public static readonly BusinessRuleItem AccountRecoveryNotExists = new BusinessRuleItem("AccountRecoveryNotExists", "The account recovery request does not exist.");
        public static readonly BusinessRuleItem AccountRecoveryNotPending = new BusinessRuleItem("AccountRecoveryNotPending", "The account recovery request was already resolved.");
        public static readonly BusinessRuleItem AccountRecoveryBlocked = new BusinessRuleItem("AccountRecoveryBlocked", "The account recovery request is blocked.");
        /// <summary>
        /// Raised by CampaignService.AddCampaignPromotionalCode when the code's campaign id finds
        /// no campaign, before the code is added or saved.
        /// </summary>
        public static readonly BusinessRuleItem CampaignNotExists = new BusinessRuleItem("CampaignNotExists", "The campaign does not exist.");
        /// <summary>
        /// Raised by CampaignService.DoChancesExchange when no detail line in the option's groups
        /// has an article with a Chance row. The code names the chance, while the message names the
        /// option.
        /// </summary>
        public static readonly BusinessRuleItem ChanceNotExists = new BusinessRuleItem("ChanceNotExists", "The exchange option gives no chance.");
        public static readonly BusinessRuleItem InvalidRecoveryCode = new BusinessRuleItem("InvalidRecoveryCode", "The recovery code is not valid.");
        public static readonly BusinessRuleItem FranchiseGroupCodeExists = new BusinessRuleItem("FranchiseGroupCodeExists", "A franchise group with this code already exists.");
        public static readonly BusinessRuleItem FranchiseGroupNotExists = new BusinessRuleItem("FranchiseGroupNotExists", "The franchise group does not exist.");
        public static readonly BusinessRuleItem BranchOfficeCodeExists = new BusinessRuleItem("BranchOfficeCodeExists", "A branch office with this code already exists.");
        public static readonly BusinessRuleItem BranchOfficeNotExists = new BusinessRuleItem("BranchOfficeNotExists", "The branch office does not exist.");
        /// <summary>
        /// One code covers any mismatch among four values: the branch office id and code, and the
        /// franchise group id and code.
        /// </summary>
        public static readonly BusinessRuleItem BranchOfficeNotValid = new BusinessRuleItem("BranchOfficeNotValid", "The branch office and franchise group ids and codes do not match.");
        /// <summary>
        /// Franchise staff and group staff rules come in pairs. The Exists item refuses a person
        /// already in that staff, and the NotExists item refuses a member that cannot be found.
        /// </summary>
        public static readonly BusinessRuleItem FranchiseStaffExists = new BusinessRuleItem("FranchiseStaffExists", "The person is already staff of the franchise group.");
        public static readonly BusinessRuleItem FranchiseStaffNotExists = new BusinessRuleItem("FranchiseStaffNotExists", "The franchise staff member does not exist.");
        public static readonly BusinessRuleItem GroupStaffExists = new BusinessRuleItem("GroupStaffExists", "The person is already group staff.");
        public static readonly BusinessRuleItem GroupStaffNotExists = new BusinessRuleItem("GroupStaffNotExists", "The group staff member does not exist.");
    }
}
