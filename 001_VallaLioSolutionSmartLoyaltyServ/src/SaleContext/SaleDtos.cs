using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Service.CampaignContext;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleContext
{
    /// <summary>A sale to register; SaleDate null means now.</summary>
    public class SaleAddDto
    {
        public string CardNumber { get; set; }
        public string CustomerUidCode { get; set; }
        public string CustomerUidSerie { get; set; }
        public string ComunicationData { get; set; }
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid? CustomerId { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        public DateTimeOffset? SaleDate { get; set; }
        public ICollection<SalePromotionDto> SalePromotions { get; set; }
        public ICollection<SaleDetailDto> Detail { get; set; }
    }

    /// <summary>A promotion applied in a sale; the point of sale gives its Id.</summary>
    public class SalePromotionDto
    {
        public Guid Id { get; set; }
        public int PromotionId { get; set; }
    }

    public class SaleDetailDto
    {
        public int Amount { get; set; }
        public string PosArticleRef { get; set; }
        public int ArticleId { get; set; }
        public Guid? SalePromotionId { get; set; }
    }

    /// <summary>
    /// What a sale won: Result is a CodeConst.GiftResultTypeTable code; GiftDto names the won
    /// promotion (CustomerPromotionId) or chance (ChanceId).
    /// </summary>
    public class SaleGiftDto
    {
        public string Result { get; set; }
        public CustomerGiftDto GiftDto { get; set; }
        public CustomerGiftDto SecondaryGiftDto { get; set; }
    }
}
