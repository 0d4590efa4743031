/*
 * Declares the point-of-sale operations. All members but GetCountSalePromotion take the branch
 * office's Guid and return a SaleProvider response type. Customers are found by card number or by
 * a uid code and serie pair, and several calls accept all three. Catalogue queries take a time
 * zone string.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext
{
    /// <summary>
    /// The point of sale's service: customers and cards, sales that earn points, exchanges that
    /// spend them, and the catalogue lists a branch office shows.
    /// </summary>
    public interface ISaleProviderApplicationService
    {
        /// <summary>
        /// Identifies the customer by uid code and serie or by card number, and returns the
        /// customer together with a promotion list in one response.
        /// </summary>
        SaleProviderCustomerPromotionListResponse GetCustomerAndPromotionList(string uidCode, string uidSerie, string cardNumber, string timeZone, Guid branchOfficeId);
        SaleProviderCustomerResponse GetCustomer(string cardNumber, Guid branchOfficeId);
        /// <summary>
        /// This overload finds the customer by uid code and serie, while the one above uses the
        /// card number; the argument count selects between them.
        /// </summary>
        SaleProviderCustomerResponse GetCustomer(string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderTokenIdentityResponse NewTokenIdentity(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId);
        /// <summary>
        /// Takes two lists in one call, notification responses and data updates, and answers with a
        /// single response.
        /// </summary>
        SaleProviderUpdateDataResponse UpdateData(ICollection<SaleProviderNotificationDto> notificationResponse, ICollection<SaleProviderUpdateDataDto> updateData, Guid branchOfficeId);
        /// <summary>
        /// ActivateCustomer, ActivateCard, NewSubscription and NewCard share one signature and one
        /// response type, so only the method name tells them apart to a caller.
        /// </summary>
        SaleProviderActivateCardResponse ActivateCustomer(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderBranchOfficeResponse ValidateBranchOffice(Guid branchOfficeId, string branchOfficeCode, Guid franchiseGroupId, string franchiseGroupCode);
        SaleProviderSaleResponse AddSale(SaleProviderSaleDto saleProvider, Guid branchOfficeId);
        SaleProviderActivateCardResponse ActivateCard(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderActivateCardResponse NewSubscription(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderActivateCardResponse NewCard(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId);
        /// <summary>
        /// Invalidations name the sale or exchange by its int id and also carry the customer's uid
        /// code and serie.
        /// </summary>
        SaleProviderInvalidateSaleResponse InvalidateSale(int saleId, string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderInvalidateExchangeResponse InvalidateExchange(int exchangeId, string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderExchangeResponse AddExchange(SaleProviderExchangeDto exchangeProvider, Guid branchOfficeId);
        SaleProviderArticleResponse GetArticle(int articleId, Guid branchOfficeId);
        SaleProviderArticleListResponse QueryAvailableArticle(Guid branchOfficeId);
        /// <summary>
        /// The two promotion lists differ in response type: QueryActivePromotion returns a plain
        /// list and QueryAvailablePromotion a detailed one. The two exchange option queries share
        /// one response type.
        /// </summary>
        SaleProviderPromotionListResponse QueryActivePromotion(string timeZone, Guid branchOfficeId);
        SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, Guid branchOfficeId);
        SaleProviderExchangeOptionListResponse QueryActiveExchangeOption(string timeZone, Guid branchOfficeId);
        SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, Guid branchOfficeId);
        /// <summary>
        /// Overloads by customer Guid or by uid code and serie; the time zone parameter is named
        /// zoneInfo here rather than timeZone.
        /// </summary>
        SaleProviderPromotionListResponse QueryActiveCustomerPromotion(Guid customerId, string zoneInfo, Guid branchOfficeId);
        SaleProviderPromotionListResponse QueryActiveCustomerPromotion(string uidCode, string uidSerie, string zoneInfo, Guid branchOfficeId);
        /// <summary>
        /// Besides the customer keys and the branch office, takes the code and name of a user,
        /// placed after the branch office Guid.
        /// </summary>
        SaleProviderRecoveryCodeOfAccountResponse NewRecoveryCodeOfAccount(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId, string userCode, string userName);
        /// <summary>
        /// The only member with no branch office argument and a plain int result; it is keyed by
        /// promotion id.
        /// </summary>
        int GetCountSalePromotion(int promotionId);
    }
}
