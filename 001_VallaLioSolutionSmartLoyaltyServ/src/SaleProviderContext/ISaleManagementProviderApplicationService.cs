/*
 * Declares the management side of the point-of-sale lists. GetArticle and QueryAvailableArticle
 * take a franchise group Guid where the point-of-sale service takes a branch office, and a branch
 * office list by franchise group is added. ValidateBranchOffice and the exchange option and
 * promotion queries keep the same signatures as the point-of-sale service.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext
{
    /// <summary>The management variants of the point-of-sale lists, by franchise group.</summary>
    public interface ISaleManagementProviderApplicationService
    {
        SaleProviderArticleResponse GetArticle(int articleId, Guid franchiseGroupId);
        SaleProviderArticleListResponse QueryAvailableArticle(Guid franchiseGroupId);
        SaleProviderBranchOfficeResponse ValidateBranchOffice(Guid branchOfficeId, string branchOfficeCode, Guid franchiseGroupId, string franchiseGroupCode);
        SaleProviderBranchOfficeListResponse QueryBranchOfficeByFranchiseGroup(Guid franchiseGroupId);
        SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, Guid branchOfficeId);
        SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, Guid branchOfficeId);
    }
}
