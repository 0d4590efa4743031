using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.PromotionContext
{
    public class PromotionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public bool OnlyLoyal { get; set; }
        /// <summary>How many times a customer may take the promotion; null: no limit.</summary>
        public int? EnabledForCustomer { get; set; }
        /// <summary>Set by ActivatePromotion, cleared by DeactivatePromotion; Add and Modify leave it.</summary>
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        /// <summary>Minutes of the day; above 1440 the window ends on the next day.</summary>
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
        public ICollection<PromotionGroupDto> Groups { get; set; }
        /// <summary>The branch offices where the promotion applies (ModifyPromotionApplies).</summary>
        public ICollection<PromotionApplyFranchiseDto> PromotionApplyFranchises { get; set; }
        /// <summary>The customers to whom the promotion applies (ModifyPromotionApplies).</summary>
        public ICollection<PromotionApplyCustomerDto> PromotionApplyCustomers { get; set; }
    }

    public class PromotionGroupDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public decimal UnitPrice { get; set; }
        public ICollection<PromotionDetailDto> Details { get; set; }
    }

    public class PromotionDetailDto
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
    }

    public class PromotionApplyFranchiseDto
    {
        public int Id { get; set; }
        public Guid BranchOfficeId { get; set; }
    }

    public class PromotionApplyCustomerDto
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
    }
}
