using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext
{
    public static class ExchangeOptionAdapter
    {
        /// <summary>The exchange option with its groups and details, member by member.</summary>
        public static ExchangeOptionDto AdaptToExchangeOptionDto(ExchangeOption exchangeOption)
        {
            if (exchangeOption == null) return null;
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<ExchangeOptionDto>(exchangeOption);
        }
    }
}
