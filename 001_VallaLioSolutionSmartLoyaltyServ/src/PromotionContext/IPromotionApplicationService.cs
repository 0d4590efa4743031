/*
 * Declares the promotion operations, keyed by int id. It covers add and modify, a separate modify
 * for where and to whom a promotion applies, activation and deactivation that report a bool, and
 * paged queries. It also has counts of promotions, of groups per promotion and of details per
 * group, plus the highest promotion id.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.PromotionContext
{
    public interface IPromotionApplicationService
    {
        PromotionDto AddPromotion(PromotionDto promotionInfo);
        PromotionDto ModifyPromotion(PromotionDto promotionInfo);
        PromotionDto ModifyPromotionApplies(PromotionDto promotionInfo);
        bool DeactivatePromotion(PromotionDto promotionInfo);
        bool ActivatePromotion(PromotionDto promotionInfo);
        PromotionDto GetPromotion(int promotionId);
        ICollection<PromotionDto> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        /// <summary>
        /// This overload requires the filter and adds a branch office Guid. Because the other
        /// overload's filter is optional, a call with four arguments and no Guid resolves to the
        /// other overload.
        /// </summary>
        ICollection<PromotionDto> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo, Guid branchOffice);
        int CountPromotion(FilterInfo filterInfo = null);
        int CountPromotionGroup(int promotionId);
        int CountPromotionDetail(int promotionGroupId);
        int GetMaxPromotionId();
    }
}
