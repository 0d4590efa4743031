/*
 * Defines the messages between the point-of-sale service and a branch office: every call returns a
 * Response class that wraps its payload or list, and the customer response adds business-rule
 * warnings. Sale and exchange requests group their lines by a caller-chosen Guid per promotion or
 * exchange option taken. Their responses carry the request DTO back next to Points and
 * CustomerPoints.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.SaleProviderContext
{
    #region Customer

    /// <summary>
    /// Returned by both GetCustomer overloads, whether the lookup is by card number or by document,
    /// each for a given branch office.
    /// </summary>
    public class SaleProviderCustomerResponse
    {
        public ICollection<SaleProviderBusinessRuleDto> BusinessRules { get; set; }
        public SaleProviderCustomerDto Customer { get; set; }
    }

    /// <summary>A business rule the point of sale is warned of (not an error).</summary>
    public class SaleProviderBusinessRuleDto
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public class SaleProviderCustomerDto
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedDate, so a customer record can come without a form date.
        /// </summary>
        public DateTimeOffset? FormDate { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Floor { get; set; }
        public string Apartment { get; set; }
        public string Neighborhood { get; set; }
        public string OtherCity { get; set; }
        public string ZipCode { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public bool IsLoyalHere { get; set; }
        public int Points { get; set; }
        public string CardNumber { get; set; }
        /// <summary>
        /// A plain Guid here, while the sale and exchange DTOs hold CustomerCardId as Guid?.
        /// </summary>
        public Guid CustomerCardId { get; set; }
        public DateTimeOffset? LastBuyDate { get; set; }
        public DateTimeOffset? LastBuyHereDate { get; set; }
    }

    #endregion

    #region Sale and exchange

    /// <summary>
    /// Names the customer by any of the same keys as SaleAddDto (card id, customer id, card number
    /// or uid pair), all optional, and adds an optional Points that the request may leave unset.
    /// </summary>
    public class SaleProviderSaleDto
    {
        public int Id { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid? CustomerId { get; set; }
        public string CardNumber { get; set; }
        public string CustomerUidCode { get; set; }
        public string CustomerUidSerie { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        public int? Points { get; set; }
        /// <summary>
        /// Nullable here but not in SaleProviderSaleResponse, so the response always holds a
        /// concrete date.
        /// </summary>
        public DateTimeOffset? SaleDate { get; set; }
        public ICollection<SaleProviderSaleDetailDto> Detail { get; set; }
    }

    /// <summary>A line of a sale; the lines of one promotion taken share its SalePromotionId.</summary>
    public class SaleProviderSaleDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public string PosArticleRef { get; set; }
        public int ArticleId { get; set; }
        /// <summary>
        /// SalePromotionId marks one taking of a promotion and PromotionId names which promotion it
        /// is: two takings of promotion 7 in one sale give lines with PromotionId 7 and two
        /// distinct Guids.
        /// </summary>
        public Guid? SalePromotionId { get; set; }
        public int? PromotionId { get; set; }
    }

    /// <summary>
    /// Returned by both AddSale and InvalidateSale.
    /// </summary>
    public class SaleProviderSaleResponse
    {
        public int Id { get; set; }
        public int Points { get; set; }
        public int CustomerPoints { get; set; }
        public DateTimeOffset SaleDate { get; set; }
        public SaleProviderSaleDto Sale { get; set; }
    }

    public class SaleProviderExchangeDto
    {
        public int Id { get; set; }
        public Guid? CustomerCardId { get; set; }
        /// <summary>
        /// A required Guid, unlike in the sale DTO, and there is no card number or uid pair, so the
        /// caller needs the customer id before building an exchange; Points is a plain int here
        /// too.
        /// </summary>
        public Guid CustomerId { get; set; }
        public int Points { get; set; }
        public DateTimeOffset? ExchangeDate { get; set; }
        public ICollection<SaleProviderExchangeDetailDto> Detail { get; set; }
    }

    /// <summary>An article of an exchange; the articles of one option taken share its ExchangeExchangeOptionId.</summary>
    public class SaleProviderExchangeDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public int ArticleId { get; set; }
        /// <summary>
        /// A non-null Guid, so each article belongs to some option taken: two articles of option 12
        /// taken once share one Guid and ExchangeOptionId 12.
        /// </summary>
        public Guid ExchangeExchangeOptionId { get; set; }
        public int ExchangeOptionId { get; set; }
    }

    /// <summary>
    /// Returned by both AddExchange and InvalidateExchange.
    /// </summary>
    public class SaleProviderExchangeResponse
    {
        public int Id { get; set; }
        public int Points { get; set; }
        public int CustomerPoints { get; set; }
        public DateTimeOffset ExchangeDate { get; set; }
        public SaleProviderExchangeDto Exchange { get; set; }
    }

    #endregion

    #region Branch office and catalogue

    /// <summary>
    /// Returned by ValidateBranchOffice, which takes a branch office id and a group code.
    /// </summary>
    public class SaleProviderBranchOfficeResponse
    {
        public SaleProviderBranchOfficeDto BranchOffice { get; set; }
    }

    public class SaleProviderBranchOfficeDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
    }

    public class SaleProviderArticleResponse
    {
        public SaleProviderArticleDto Article { get; set; }
    }

    public class SaleProviderArticleListResponse
    {
        public ICollection<SaleProviderArticleDto> Articles { get; set; }
    }

    /// <summary>
    /// One shape serves both GetArticle, wrapped singly, and QueryAvailableArticle, wrapped in a
    /// list.
    /// </summary>
    public class SaleProviderArticleDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public bool IsProduct { get; set; }
    }

    /// <summary>
    /// Returned by both QueryActivePromotion and QueryActiveCustomerPromotion, with summary fields
    /// only; QueryAvailablePromotion returns the detailed shape instead.
    /// </summary>
    public class SaleProviderPromotionListResponse
    {
        public ICollection<SaleProviderPromotionDto> Promotions { get; set; }
    }

    public class SaleProviderPromotionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public bool OnlyLoyal { get; set; }
    }

    public class SaleProviderPromotionDetailedListResponse
    {
        public ICollection<SaleProviderPromotionDetailedDto> Promotions { get; set; }
    }

    /// <summary>
    /// Matches the scalar fields of PromotionDto one for one, without its Groups.
    /// </summary>
    public class SaleProviderPromotionDetailedDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public bool OnlyLoyal { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        /// <summary>
        /// ValidSinceDate and ValidToDate are DateTime without an offset, unlike ActivatedDate; the
        /// query methods take a timeZone string alongside them.
        /// </summary>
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
    }

    public class SaleProviderExchangeOptionListResponse
    {
        public ICollection<SaleProviderExchangeOptionDto> ExchangeOptions { get; set; }
    }

    /// <summary>
    /// Returned through QueryAvailableExchangeOption; it has a price, a quantity and valid dates
    /// but no weekday or minute window, unlike the detailed promotion.
    /// </summary>
    public class SaleProviderExchangeOptionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
    }

    #endregion
}
