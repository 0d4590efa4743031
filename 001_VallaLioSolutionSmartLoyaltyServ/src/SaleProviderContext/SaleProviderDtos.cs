/*
 * Plain data carriers for the sale-provider context, grouped into customer and card, branch
 * office, sale, exchange and catalogue regions. Every member is an auto-property with no
 * initializer or logic, so reference and collection properties stay null until whoever builds the
 * object sets them. Response classes wrap the DTOs. A customer response nests the customer, the
 * current card, notifications and business rules, and a sale response nests the sale with its
 * detail lines and the receipt message. Three pairs share fields by inheritance: exchange and its
 * invalidation, promotion and its detailed form, and combo group and promotion group. The other
 * look-alike classes repeat their fields by hand.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext
{
    #region Customer and card

    /// <summary>
    /// UidCode, UidSerie and CardNumber appear both flat here and inside Customer, and nothing in
    /// this class keeps the two copies equal.
    /// </summary>
    public class SaleProviderCustomerResponse
    {
        public SaleProviderCustomerDto Customer { get; set; }
        public bool Pending { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
        public SaleProviderCardDto CurrentCard { get; set; }
        public ICollection<SaleProviderNotificationDto> Notifications { get; set; }
        public ICollection<SaleProviderBusinessRuleDto> BusinessRules { get; set; }
    }

    /// <summary>
    /// Same shape as SaleProviderCustomerResponse, except that Promotions takes the place of
    /// BusinessRules. The two share no base class, so a field added to one must be added to the
    /// other by hand.
    /// </summary>
    public class SaleProviderCustomerPromotionListResponse
    {
        public SaleProviderCustomerDto Customer { get; set; }
        public bool Pending { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
        public SaleProviderCardDto CurrentCard { get; set; }
        public ICollection<SaleProviderNotificationDto> Notifications { get; set; }
        public ICollection<SaleProviderPromotionDto> Promotions { get; set; }
    }

    /// <summary>
    /// CreatedDate, FormDate and LastLogin are DateTimeOffset values, while BirthDate is a plain
    /// DateTime that carries no offset.
    /// </summary>
    public class SaleProviderCustomerDto
    {
        public Guid Id { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsLoyalHere { get; set; }
        public int Points { get; set; }
        public Guid CustomerCardId { get; set; }
        public DateTimeOffset? LastLogin { get; set; }
    }

    /// <summary>
    /// ActivatedDate and ValidSince always hold a value, while DeactivatedDate and ValidTo are
    /// nullable and stay null when unset. ValidSince and ValidTo are DateTime, while the activation
    /// dates are DateTimeOffset.
    /// </summary>
    public class SaleProviderCardDto
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public string DeactivateNote { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        public string Holder { get; set; }
        public DateTime ValidSince { get; set; }
        public string VerifyCode { get; set; }
        public DateTime? ValidTo { get; set; }
        public bool ExchangeActivated { get; set; }
    }

    /// <summary>
    /// Refers to its subject by an entity type code and an entity id, both strings, with Data as a
    /// free string payload. NotifiedDate is nullable, so it can be left unset.
    /// </summary>
    public class SaleProviderNotificationDto
    {
        public Guid Id { get; set; }
        public string EntityTypeCode { get; set; }
        public string NotificationTypeCode { get; set; }
        public string EntityId { get; set; }
        public string Data { get; set; }
        public DateTimeOffset? NotifiedDate { get; set; }
    }

    public class SaleProviderBusinessRuleDto
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// TokenDate always holds a value here, while SaleProviderActivateCardResponse carries the same
    /// token pair with a nullable TokenDate.
    /// </summary>
    public class SaleProviderTokenIdentityResponse
    {
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
        public DateTimeOffset TokenDate { get; set; }
        public string TokenIdentity { get; set; }
        public Guid CardId { get; set; }
    }

    /// <summary>
    /// Uses the same EntityTypeCode, EntityId and Data string triple as
    /// SaleProviderNotificationDto, with AttributeTypeCode added.
    /// </summary>
    public class SaleProviderUpdateDataDto
    {
        public string AttributeTypeCode { get; set; }
        public string EntityTypeCode { get; set; }
        public string EntityId { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Has no members, so it carries no data beyond its own presence.
    /// </summary>
    public class SaleProviderUpdateDataResponse
    {
    }

    /// <summary>
    /// Holds both the newly set Card and the PreviousCard, and repeats CardId, CardNumber and the
    /// uid fields flat beside them. Nothing here keeps the flat fields equal to the nested ones.
    /// </summary>
    public class SaleProviderActivateCardResponse
    {
        public SaleProviderCardDto Card { get; set; }
        public SaleProviderCardDto PreviousCard { get; set; }
        public SaleProviderCustomerDto Customer { get; set; }
        public Guid CardId { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public DateTimeOffset? TokenDate { get; set; }
        public string TokenIdentity { get; set; }
    }

    public class SaleProviderRecoveryCodeOfAccountResponse
    {
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
        public string RecoveryCode { get; set; }
        public DateTimeOffset RecoveryCodeDate { get; set; }
    }

    #endregion

    #region Branch office

    public class SaleProviderBranchOfficeResponse
    {
        public SaleProviderBranchOfficeDto BranchOffice { get; set; }
    }

    public class SaleProviderBranchOfficeListResponse
    {
        public ICollection<SaleProviderBranchOfficeDto> BranchOffices { get; set; }
    }

    /// <summary>
    /// The franchise group appears only as the flattened FranchiseGroupId, FranchiseGroupName and
    /// FranchiseGroupCode fields, not as a nested object.
    /// </summary>
    public class SaleProviderBranchOfficeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public string FranchiseGroupCode { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        /// <summary>The valid-to date of the office's manual exchange, or null.</summary>
        public DateTimeOffset? ManualExchangeEnabled { get; set; }
    }

    #endregion

    #region Sale

    /// <summary>
    /// Sale ids are int while customer and card ids are Guid. CustomerCardId and CustomerId are
    /// nullable, so a sale object may be built with neither set.
    /// </summary>
    public class SaleProviderSaleDto
    {
        public int Id { get; set; }
        public string CardNumber { get; set; }
        public string CustomerUidCode { get; set; }
        public string CustomerUidSerie { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid? CustomerId { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        public DateTimeOffset SaleDate { get; set; }
        public int Points { get; set; }
        public ICollection<SaleProviderSaleDetailDto> Detail { get; set; }
    }

    /// <summary>
    /// SalePromotionId (Guid) and PromotionId (int) are both nullable, so a detail line may carry
    /// either, both or neither. Nothing here checks that they agree.
    /// </summary>
    public class SaleProviderSaleDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public string PosArticleRef { get; set; }
        public int ArticleId { get; set; }
        public Guid? SalePromotionId { get; set; }
        public int? PromotionId { get; set; }
    }

    /// <summary>
    /// Points and CustomerPoints are separate ints, and Id and SaleDate are repeated beside the
    /// nested Sale.
    /// </summary>
    public class SaleProviderSaleResponse
    {
        public int Id { get; set; }
        public int Points { get; set; }
        public int CustomerPoints { get; set; }
        public DateTimeOffset SaleDate { get; set; }
        public SaleProviderSaleDto Sale { get; set; }
        public SaleProviderComunicationDataDto ComunicationData { get; set; }
    }

    /// <summary>
    /// Not derived from SaleProviderSaleResponse, unlike the exchange pair, so it has no
    /// ComunicationData. It adds Customer and InvalidateDate instead.
    /// </summary>
    public class SaleProviderInvalidateSaleResponse
    {
        public int Id { get; set; }
        public int Points { get; set; }
        public int CustomerPoints { get; set; }
        public DateTimeOffset SaleDate { get; set; }
        public SaleProviderCustomerDto Customer { get; set; }
        public DateTimeOffset InvalidateDate { get; set; }
        public SaleProviderSaleDto Sale { get; set; }
    }

    /// <summary>The receipt message: html to show and the actions the point of sale runs.</summary>
    public class SaleProviderComunicationDataDto
    {
        public string ViewData { get; set; }
        public string ViewType { get; set; }
        public string AutoStart { get; set; }
        /// <summary>
        /// An array rather than an ICollection, unlike the other lists in these classes.
        /// </summary>
        public SaleProviderComunicationDataActionsDto[] DataActions { get; set; }
    }

    public class SaleProviderComunicationDataActionsDto
    {
        public string Code { get; set; }
        public string Caption { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }
        public string NextAction { get; set; }
        /// <summary>
        /// Order is a string, so sorting actions by it is textual: under ordinal comparison "10"
        /// sorts before "9".
        /// </summary>
        public string Order { get; set; }
        public bool Visible { get; set; }
        public string Hint { get; set; }
    }

    #endregion

    #region Exchange

    /// <summary>
    /// CustomerId always holds a Guid here, unlike the nullable CustomerId of SaleProviderSaleDto.
    /// </summary>
    public class SaleProviderExchangeDto
    {
        public int Id { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid CustomerId { get; set; }
        public DateTimeOffset ExchangeDate { get; set; }
        public int Points { get; set; }
        public ICollection<SaleProviderExchangeDetailDto> Detail { get; set; }
    }

    public class SaleProviderExchangeDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public int ArticleId { get; set; }
        /// <summary>
        /// Two option references are kept side by side under these names: a Guid one and an int
        /// one.
        /// </summary>
        public Guid ExchangeExchangeOptionId { get; set; }
        public int ExchangeOptionId { get; set; }
    }

    public class SaleProviderExchangeResponse
    {
        public int Id { get; set; }
        public int Points { get; set; }
        public int CustomerPoints { get; set; }
        public DateTimeOffset ExchangeDate { get; set; }
        public SaleProviderExchangeDto Exchange { get; set; }
    }

    /// <summary>
    /// Inherits Id, Points, CustomerPoints, ExchangeDate and Exchange from
    /// SaleProviderExchangeResponse and adds the customer and the invalidation date.
    /// </summary>
    public class SaleProviderInvalidateExchangeResponse : SaleProviderExchangeResponse
    {
        public SaleProviderCustomerDto Customer { get; set; }
        public DateTimeOffset InvalidateDate { get; set; }
    }

    #endregion

    #region Catalogue

    public class SaleProviderArticleResponse
    {
        public SaleProviderArticleDto Article { get; set; }
    }

    public class SaleProviderArticleListResponse
    {
        public ICollection<SaleProviderArticleDto> Articles { get; set; }
    }

    public class SaleProviderArticleDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public int WeightGrams { get; set; }
        public bool IsProduct { get; set; }
    }

    public class SaleProviderPromotionListResponse
    {
        public ICollection<SaleProviderPromotionDto> Promotions { get; set; }
        /// <summary>When the point of sale should ask for the list again.</summary>
        public DateTimeOffset ValidTo { get; set; }
    }

    public class SaleProviderPromotionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        /// <summary>
        /// Price is decimal while Points is int, so the two are never mixed without a conversion.
        /// </summary>
        public decimal Price { get; set; }
        public bool OnlyLoyal { get; set; }
        public ICollection<SaleProviderPromotionGroupDto> Groups { get; set; }
        /// <summary>How many more the customer may buy; null means no limit.</summary>
        public int? AmountForSale { get; set; }
    }

    /// <summary>
    /// Extends SaleProviderPromotionDto with validity dates, one flag per weekday plus Holiday, and
    /// ValidSinceMinute and ValidToMinute as plain ints with no range kept here.
    /// </summary>
    public class SaleProviderPromotionDetailedDto : SaleProviderPromotionDto
    {
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
        public bool Holiday { get; set; }
        public int ValidSinceMinute { get; set; }
        public int ValidToMinute { get; set; }
    }

    public class SaleProviderPromotionDetailedListResponse
    {
        public ICollection<SaleProviderPromotionDetailedDto> Promotions { get; set; }
    }

    /// <summary>
    /// Adds UnitPrice to a combo group. Exchange options use the base SaleProviderComboGroupDto, so
    /// their groups carry no unit price.
    /// </summary>
    public class SaleProviderPromotionGroupDto : SaleProviderComboGroupDto
    {
        public decimal UnitPrice { get; set; }
    }

    public class SaleProviderComboGroupDto
    {
        public int Id { get; set; }
        /// <summary>
        /// The group's Amount and each detail's Amount are separate ints, and nothing here relates
        /// one to the other.
        /// </summary>
        public int Amount { get; set; }
        public ICollection<SaleProviderComboDetailDto> Details { get; set; }
    }

    public class SaleProviderComboDetailDto
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>
    /// Shares the dates, Quantity, Description, Price and Groups of
    /// SaleProviderPromotionDetailedDto without deriving from it. It has no weekday flags,
    /// OnlyLoyal or AmountForSale.
    /// </summary>
    public class SaleProviderExchangeOptionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        public ICollection<SaleProviderComboGroupDto> Groups { get; set; }
    }

    public class SaleProviderExchangeOptionListResponse
    {
        public ICollection<SaleProviderExchangeOptionDto> ExchangeOptions { get; set; }
    }

    #endregion
}
