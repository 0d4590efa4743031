using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext
{
    /// <summary>An exchange option for franchises (table per type).</summary>
    public class ExchangeOptionFranchise : ExchangeOption
    {
    }
}
