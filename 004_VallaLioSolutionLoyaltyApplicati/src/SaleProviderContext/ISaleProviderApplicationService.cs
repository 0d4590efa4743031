using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.SaleProviderContext
{
    /// <summary>
    /// The point of sale's service for a branch office: customers by card or document, sales that
    /// earn points, exchanges that spend them, and the catalogue lists the branch office shows.
    /// </summary>
    public interface ISaleProviderApplicationService
    {
        SaleProviderCustomerResponse GetCustomer(string cardNumber, Guid branchOfficeId);
        SaleProviderCustomerResponse GetCustomer(string uidCode, string uidSerie, Guid branchOfficeId);
        SaleProviderSaleResponse AddSale(SaleProviderSaleDto saleProvider, Guid branchOfficeId);
        SaleProviderSaleResponse InvalidateSale(int saleId, Guid branchOfficeId);
        SaleProviderExchangeResponse InvalidateExchange(int exchangeId, Guid branchOfficeId);
        SaleProviderExchangeResponse AddExchange(SaleProviderExchangeDto exchangeProvider, Guid branchOfficeId);
        SaleProviderArticleResponse GetArticle(int articleId, Guid branchOfficeId);
        SaleProviderBranchOfficeResponse ValidateBranchOffice(Guid branchOfficeId, string groupCode);
        SaleProviderArticleListResponse QueryAvailableArticle(Guid branchOfficeId);
        SaleProviderPromotionListResponse QueryActivePromotion(string timeZone, Guid branchOfficeId);
        SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, Guid branchOfficeId);
        SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, Guid branchOfficeId);
        SaleProviderPromotionListResponse QueryActiveCustomerPromotion(Guid customerId, string timeZone, Guid branchOfficeId);
    }
}
