/*
 * Exposes exchange option operations by building a new ExchangeOptionService over the injected
 * LoyaltyApplicationCtx on each call and mapping the returned ExchangeOption entities to
 * ExchangeOptionDto through the type adapter. Counts are passed through unmapped. Only the paged
 * query translates an Entity Framework ProviderIncompatibleException into a
 * DistributedServiceException with the FailedConnectDatabase message and code.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;

namespace VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext
{
    internal class ExchangeOptionApplicationService : IExchangeOptionApplicationService
    {
        /// <summary>
        /// Must be set before any call, because each method hands it to a newly created domain
        /// service.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        public ExchangeOptionDto AddExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            var exchangeOptionDomainService = new ExchangeOptionService(LoyaltyApplicationCtx);
            return AdaptExchangeOptionToDto(exchangeOptionDomainService.AddExchangeOption(exchangeOptionInfo));
        }

        public ExchangeOptionDto ModifyExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            var exchangeOptionDomainService = new ExchangeOptionService(LoyaltyApplicationCtx);
            return AdaptExchangeOptionToDto(exchangeOptionDomainService.ModifyExchangeOption(exchangeOptionInfo));
        }

        public ExchangeOptionDto GetExchangeOption(int exchangeOptionId)
        {
            var exchangeOptionDomainService = new ExchangeOptionService(LoyaltyApplicationCtx);
            return AdaptExchangeOptionToDto(exchangeOptionDomainService.GetExchangeOption(exchangeOptionId));
        }

        /// <summary>
        /// Takes a single FilterInfo rather than a collection, and lets data-layer exceptions reach
        /// the caller untranslated.
        /// </summary>
        public int CountExchangeOption(FilterInfo filterInfo)
        {
            var exchangeOptionDomainService = new ExchangeOptionService(LoyaltyApplicationCtx);
            return exchangeOptionDomainService.CountExchangeOption(filterInfo);
        }

        /// <summary>
        /// A ProviderIncompatibleException becomes a DistributedServiceException with the
        /// FailedConnectDatabase message and code, while other exceptions propagate unchanged.
        /// </summary>
        public ICollection<ExchangeOptionDto> QueryExchangeOption(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            try
            {
                var exchangeOptionDomainService = new ExchangeOptionService(LoyaltyApplicationCtx);
                return AdaptListExchangeOptionToDto(exchangeOptionDomainService.QueryExchangeOption(pageIndex, pageSize, sortInfo, filterInfo));
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                                                              BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Returns null for a missing option instead of adapting null, so a failed lookup by id
        /// reaches the caller as null.
        /// </summary>
        private static ExchangeOptionDto AdaptExchangeOptionToDto(ExchangeOption exchangeOption)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return exchangeOption != null ? typeAdapter.Adapt<ExchangeOptionDto>(exchangeOption) : null;
        }

        /// <summary>
        /// Maps the whole sequence in one adapter call, with no null check and no extra fields set
        /// afterwards.
        /// </summary>
        private static ICollection<ExchangeOptionDto> AdaptListExchangeOptionToDto(IEnumerable<ExchangeOption> exchangeOptions)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return typeAdapter.Adapt<List<ExchangeOptionDto>>(exchangeOptions);
        }
    }
}
