using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext
{
    /// <summary>An exchange option for customers (table per type).</summary>
    public class ExchangeOptionCustomer : ExchangeOption
    {
    }
}
