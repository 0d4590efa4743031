using VallaLio.Seed.CodeTable;

namespace VallaLio.Solution.LoyaltyApplication.Code
{
    /// <summary>
    /// Business rules of the LoyaltyApplication programme: each item carries the code and the message
    /// that callers receive when the rule is broken (NewBusinessException).
    /// </summary>
    public static class BusinessRulesCode
    {
        public static readonly BusinessRuleItem FailedConnectDatabase = new BusinessRuleItem("FailedConnectDatabase", "The database could not be reached.");
        public static readonly BusinessRuleItem LocationCodeExists = new BusinessRuleItem("LocationCodeExists", "A location with this code already exists.");
        public static readonly BusinessRuleItem LocationNotExists = new BusinessRuleItem("LocationNotExists", "The location does not exist.");
    }
}
