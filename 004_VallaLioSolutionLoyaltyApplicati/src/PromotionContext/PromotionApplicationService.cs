/*
 * Exposes promotion operations as DTOs. Each public method creates a new PromotionService over the
 * shared LoyaltyApplicationCtx, forwards its arguments and adapts the domain result, and a missing
 * promotion comes back as null. Only the paged query translates a ProviderIncompatibleException
 * into a DistributedServiceException with the FailedConnectDatabase message and code. The add,
 * modify, get and count methods let exceptions pass through unchanged.
 */
using System.Collections.Generic;
using System.Transactions;

using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.Adapter;
using System.Data;
using System.Data.Entity.Core;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;

namespace VallaLio.Solution.LoyaltyApplication.Service.PromotionContext
{
    internal class PromotionApplicationService : IPromotionApplicationService
    {        
        /// <summary>
        /// This must be set before any method is called, because every call passes it to a new
        /// PromotionService and no other state is kept between calls.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        #region Add/Modify

        public PromotionDto AddPromotion(Service.PromotionContext.PromotionDto promotionInfo)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return AdaptPromotionToDto(promotionService.AddPromotion(promotionInfo));
        }

        public PromotionDto ModifyPromotion(Service.PromotionContext.PromotionDto promotionInfo)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return AdaptPromotionToDto(promotionService.ModifyPromotion(promotionInfo));
        }

        #endregion

        #region Get Info
        
        public PromotionDto GetPromotion(int promotionId)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return AdaptPromotionToDto(promotionService.GetPromotion(promotionId));
        }

        /// <summary>
        /// Exception types other than ProviderIncompatibleException, whether raised by the service
        /// or by the adapter, propagate unchanged.
        /// </summary>
        public ICollection<PromotionDto> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var promotionService = new PromotionService(LoyaltyApplicationCtx);
                return AdaptListPromotionToDto(promotionService.QueryPromotion(pageIndex, pageSize, sortInfo, filterInfo));
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message
                                                        , BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        public int CountPromotion(FilterInfo filterInfo = null)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return promotionService.CountPromotion(filterInfo);
        }

        /// <summary>
        /// Both this count and CountPromotionDetail take a single id, hand it to the service and
        /// return its integer unchanged, with no exception translation.
        /// </summary>
        public int CountPromotionGroup(int promotionId)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return promotionService.CountPromotionGroup(promotionId);
        }

        public int CountPromotionDetail(int promotionGroupId)
        {
            var promotionService = new PromotionService(LoyaltyApplicationCtx);
            return promotionService.CountPromotionDetail(promotionGroupId);
        }

        #endregion

        #region Adapt

        private static PromotionDto AdaptPromotionToDto(Promotion promotion)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // A null promotion short-circuits to null, so the adapter is never handed null.
            return promotion != null ? typeAdapter.Adapt<PromotionDto>(promotion) : null;
        }

        private static ICollection<PromotionDto> AdaptListPromotionToDto(IEnumerable<Promotion> promotions)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // The sequence is mapped in one adapter call into a List, which is returned as the
            // ICollection.
            return typeAdapter.Adapt<List<PromotionDto>>(promotions);
        }

        #endregion
    }
}
