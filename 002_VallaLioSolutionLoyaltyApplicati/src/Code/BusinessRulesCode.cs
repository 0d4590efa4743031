/*
 * Holds the business rules of the LoyaltyApplication programme as static readonly BusinessRuleItem
 * fields. They are created once, when the class is first used, and shared by every caller. Each
 * item's code string repeats its field name. Most rules come in pairs: one for a record that does
 * not exist and one for a record that already exists.
 */
using VallaLio.Seed.CodeTable;

namespace VallaLio.Solution.LoyaltyApplication.Code
{
    /// <summary>
    /// Business rules of the LoyaltyApplication programme: each item carries the code and the message
    /// that callers receive when the rule is broken (NewBusinessException).
    /// </summary>
    public static class BusinessRulesCode
    {
        /// <summary>
        /// The code strings are literals, so renaming a field leaves its code unchanged. The field
        /// name and the literal have to be kept in step by hand.
        /// </summary>
        public static readonly BusinessRuleItem FailedConnectDatabase = new BusinessRuleItem("FailedConnectDatabase", "The database could not be reached.");
        public static readonly BusinessRuleItem LocationCodeExists = new BusinessRuleItem("LocationCodeExists", "A location with this code already exists.");
        public static readonly BusinessRuleItem LocationNotExists = new BusinessRuleItem("LocationNotExists", "The location does not exist.");
        public static readonly BusinessRuleItem CustomerNotExists = new BusinessRuleItem("CustomerNotExists", "The customer does not exist.");
        public static readonly BusinessRuleItem CustomerExists = new BusinessRuleItem("CustomerExists", "A customer with this document already exists.");
        /// <summary>
        /// Unlike CustomerExists, this rule is about a card already tied to someone rather than
        /// about a duplicate record.
        /// </summary>
        public static readonly BusinessRuleItem CardAlreadyAssigned = new BusinessRuleItem("CardAlreadyAssigned", "The card is already assigned to a customer.");
        public static readonly BusinessRuleItem ProductNotExists = new BusinessRuleItem("ProductNotExists", "The product does not exist.");
        public static readonly BusinessRuleItem ProductGroupNotExists = new BusinessRuleItem("ProductGroupNotExists", "The product group does not exist.");
        public static readonly BusinessRuleItem PromotionNotExists = new BusinessRuleItem("PromotionNotExists", "The promotion does not exist.");
        public static readonly BusinessRuleItem ExchangeOptionNotExists = new BusinessRuleItem("ExchangeOptionNotExists", "The exchange option does not exist.");
        public static readonly BusinessRuleItem BranchOfficeNotExists = new BusinessRuleItem("BranchOfficeNotExists", "The branch office does not exist.");
        public static readonly BusinessRuleItem BranchOfficeCodeExists = new BusinessRuleItem("BranchOfficeCodeExists", "A branch office with this code already exists.");
        public static readonly BusinessRuleItem FranchiseGroupNotExists = new BusinessRuleItem("FranchiseGroupNotExists", "The franchise group does not exist.");
        public static readonly BusinessRuleItem FranchiseGroupCodeExists = new BusinessRuleItem("FranchiseGroupCodeExists", "A franchise group with this code already exists.");
        public static readonly BusinessRuleItem FranchiseStaffNotExists = new BusinessRuleItem("FranchiseStaffNotExists", "The franchise staff member does not exist.");
        public static readonly BusinessRuleItem FranchiseStaffExists = new BusinessRuleItem("FranchiseStaffExists", "The person is already staff of the franchise group.");
        public static readonly BusinessRuleItem GroupStaffNotExists = new BusinessRuleItem("GroupStaffNotExists", "The group staff member does not exist.");
        public static readonly BusinessRuleItem GroupStaffExists = new BusinessRuleItem("GroupStaffExists", "The person is already group staff.");
        /// <summary>
        /// The only rule here that concerns a record belonging to another, rather than its
        /// existence or state.
        /// </summary>
        public static readonly BusinessRuleItem BranchOfficeNotForCode = new BusinessRuleItem("BranchOfficeNotForCode", "The branch office does not belong to the group code.");
        public static readonly BusinessRuleItem DeactivatedCard = new BusinessRuleItem("DeactivatedCard", "The card is deactivated.");
        /// <summary>
        /// Its message ties the sale to the branch office, as ExchangeNotExists does for exchanges.
        /// A sale held elsewhere reads as not existing.
        /// </summary>
        public static readonly BusinessRuleItem SaleNotExists = new BusinessRuleItem("SaleNotExists", "The sale does not exist at the branch office.");
        /// <summary>
        /// Forms a pair with SaleNotExists, this one for a sale that exists but has already been
        /// invalidated. ExchangeAlreadyInvalidated does the same for exchanges.
        /// </summary>
        public static readonly BusinessRuleItem SaleAlreadyInvalidated = new BusinessRuleItem("SaleAlreadyInvalidated", "The sale is already invalidated.");
        public static readonly BusinessRuleItem ExchangeNotExists = new BusinessRuleItem("ExchangeNotExists", "The exchange does not exist at the branch office.");
        public static readonly BusinessRuleItem ExchangeAlreadyInvalidated = new BusinessRuleItem("ExchangeAlreadyInvalidated", "The exchange is already invalidated.");
        /// <summary>
        /// Its message covers both an absent and an unavailable option, overlapping
        /// ExchangeOptionNotExists above. Which of the two is raised is decided where they are
        /// used.
        /// </summary>
        public static readonly BusinessRuleItem ExchangeOptionNotAvailable = new BusinessRuleItem("ExchangeOptionNotAvailable", "The exchange option does not exist or is not available.");
        /// <summary>
        /// The only rule here about a quantity rather than a record's existence or state.
        /// </summary>
        public static readonly BusinessRuleItem InsufficientPoints = new BusinessRuleItem("InsufficientPoints", "The customer does not have enough points.");
    }
}
