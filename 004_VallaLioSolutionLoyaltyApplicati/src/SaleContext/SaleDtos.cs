using System;
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.SaleContext
{
    /// <summary>
    /// A sale to register; SaleDate null means now. The customer is named by CustomerCardId or
    /// CustomerId, else by CardNumber or the uid pair.
    /// </summary>
    public class SaleAddDto
    {
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid? CustomerId { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        public DateTimeOffset? SaleDate { get; set; }
        public ICollection<SalePromotionDto> SalePromotions { get; set; }
        public ICollection<SaleDetailDto> Detail { get; set; }
        public string CardNumber { get; set; }
        public string CustomerUidCode { get; set; }
        public string CustomerUidSerie { get; set; }
    }

    /// <summary>A promotion taken in a sale; the point of sale gives its Id.</summary>
    public class SalePromotionDto
    {
        public Guid Id { get; set; }
        public int PromotionId { get; set; }
    }

    public class SaleDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public string PosArticleRef { get; set; }
        public int ArticleId { get; set; }
        public Guid? SalePromotionId { get; set; }
    }

    public class SaleDto
    {
        public int Id { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid? CustomerId { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        public int Points { get; set; }
        public ICollection<SaleDetailDto> Detail { get; set; }
    }
}
