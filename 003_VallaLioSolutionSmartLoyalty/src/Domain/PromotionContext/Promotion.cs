using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>A promotion: groups of articles sold at a price or for points, in force on the given days and minutes.</summary>
    public class Promotion
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public bool OnlyLoyal { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        public int ValidSinceMinute { get; set; }
        public int ValidToMinute { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
        public bool Holiday { get; set; }
        /// <summary>How many times one customer may take the promotion; null means no limit.</summary>
        public int? EnabledForCustomer { get; set; }
        public virtual ICollection<PromotionGroup> Groups { get; set; }
        public virtual ICollection<PromotionApplyFranchise> PromotionApplyFranchises { get; set; }
        public virtual ICollection<PromotionApplyCustomer> PromotionApplyCustomers { get; set; }
        public virtual ICollection<GroupMarketingDivision> GroupMarketingDivisions { get; set; }
    }
}
