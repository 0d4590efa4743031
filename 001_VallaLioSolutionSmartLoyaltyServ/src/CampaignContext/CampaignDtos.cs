using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Service.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Service.CampaignContext
{
    public class CampaignDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A code of a campaign; UidCode/UidSerie name the document holding it, CustomerId the customer who got the benefit with it.</summary>
    public class CampaignPromotionalCodeDto
    {
        public int Id { get; set; }
        public int CampaignId { get; set; }
        public string Code { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public Guid? CustomerId { get; set; }
    }

    /// <summary>A promotional code as the point of sale sees it (found by its code), with its reservation.</summary>
    public class PromotionalCodeDto
    {
        public int Id { get; set; }
        public int CampaignId { get; set; }
        public string Code { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public DateTimeOffset? ReservedDate { get; set; }
    }

    public class ChanceDto
    {
        public int ArticleId { get; set; }
        public int Amount { get; set; }
        public ArticleDto Article { get; set; }
    }

    public class ChanceExchangeListDto
    {
        public ICollection<ChanceExchangeDto> Exchanges { get; set; }
    }

    public class ChanceExchangeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public Guid CustomerId { get; set; }
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerCardId { get; set; }
        public ICollection<ExchangeDetailDto> Detail { get; set; }
        public ICollection<ExchangeExchangeOptionDto> ExchangeExchangeOptions { get; set; }
        public int Chances { get; set; }
    }

    public class CustomerBenefitsDto
    {
        public ICollection<CustomerGiftDto> CustomerPromotions { get; set; }
        public int ChancesWon { get; set; }
        public bool SecondaryGift { get; set; }
        public DateTimeOffset? SecondaryGiftWonDate { get; set; }
    }

    /// <summary>A gift a customer holds: a won promotion (CustomerPromotionId) or a won chance (ChanceId).</summary>
    public class CustomerGiftDto
    {
        public int Id { get; set; }
        public int? CustomerPromotionId { get; set; }
        public int? ChanceId { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
    }
}
