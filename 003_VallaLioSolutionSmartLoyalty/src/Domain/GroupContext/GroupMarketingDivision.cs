using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.GroupContext
{
    /// <summary>A marketing division of the group; promotions and exchange options are aimed at divisions.</summary>
    public class GroupMarketingDivision
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<Promotion> Promotions { get; set; }
        public virtual ICollection<ExchangeOption> ExchangeOptions { get; set; }
    }
}
