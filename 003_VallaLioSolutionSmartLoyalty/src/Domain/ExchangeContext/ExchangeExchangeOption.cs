using System;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext
{
    /// <summary>An exchange option taken in an exchange; its key comes from the point of sale.</summary>
    public class ExchangeExchangeOption
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int ExchangeId { get; set; }
        public virtual Exchange Exchange { get; set; }
        public int ExchangeOptionId { get; set; }
        public virtual ExchangeOption ExchangeOption { get; set; }
    }
}
