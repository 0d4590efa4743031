/*
 * Declares the promotion contract: add, modify, get by int id, and a paged query with its count
 * over the same optional FilterInfo, plus counts of the groups of one promotion and of the details
 * of one promotion group.
 */
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service.PromotionContext
{
    public interface IPromotionApplicationService
    {
        PromotionDto AddPromotion(PromotionDto promotionInfo);
        PromotionDto ModifyPromotion(PromotionDto promotionInfo);
        PromotionDto GetPromotion(int promotionId);
        ICollection<PromotionDto> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        int CountPromotion(FilterInfo filterInfo = null);
        int CountPromotionGroup(int promotionId);
        int CountPromotionDetail(int promotionGroupId);
    }
}
