using System;
using System.Collections.Generic;
using System.Linq;

using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;

using VallaLio.Seed.NLayer.Data;
using System.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Seed.NLayer.ExceptionHandling;


namespace VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext
{
    /// <summary>
    /// Application service for exchange options. Each call builds a new ExchangeOptionService over
    /// SmartLoyaltyCtx, so that context must be set before any method runs, and the domain service
    /// keeps no state between calls.
    /// </summary>
    internal class ExchangeOptionApplicationService : IExchangeOptionApplicationService
    {
        #region IExchangeOptionApplicationService Members

        /// <summary>
        /// Add ExchangeOption
        /// </summary>
        /// <param name="exchangeOptionInfo">ExchangeOption to add</param>
        /// <returns>ExchangeOption added</returns>
        public ExchangeOptionDto AddExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            // Both the incoming DTO and the domain result pass through here; the returned DTO
            // comes from the domain service's result, not from the caller's object.
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            return (ExchangeOptionAdapter.AdaptToExchangeOptionDto(svc.AddExchangeOption(exchangeOptionInfo)));
        }

        /// <summary>
        /// Modify ExchangeOption
        /// </summary>
        /// <param name="exchangeOptionInfo">ExchangeOption to Modify</param>
        /// <returns>ExchangeOption Modified</returns>
        public ExchangeOptionDto ModifyExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            return (ExchangeOptionAdapter.AdaptToExchangeOptionDto(svc.ModifyExchangeOption(exchangeOptionInfo)));
        }

        /// <summary>
        /// Deactivate ExchangeOption
        /// </summary>
        /// <param name="exchangeOptionInfo">ExchangeOption to deactivate</param>
        /// <returns>True: if deactivate is successfull</returns>
        public Boolean DeactivateExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            // The Boolean from the domain service is passed back as is; no extra checks or mapping
            // are done at this layer.
            return (svc.DeactivateExchangeOption(exchangeOptionInfo));
        }

        /// <summary>
        /// Activate ExchangeOption
        /// </summary>
        /// <param name="exchangeOptionInfo">ExchangeOption to activate</param>
        /// <returns>True: if activate is successfull</returns>
        public Boolean ActivateExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            return (svc.ActivateExchangeOption(exchangeOptionInfo));
        }

        /// <summary>
        /// Get ExchangeOption
        /// </summary>
        /// <param name="exchangeOptionId">ExchangeOption's Id used to recover</param>
        /// <returns>ExchangeOption found</returns>
        public ExchangeOptionDto GetExchangeOption(int exchangeOptionId)
        {
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            return (ExchangeOptionAdapter.AdaptToExchangeOptionDto(svc.GetExchangeOption(exchangeOptionId)));
        }

        /// <summary>
        /// Count the number of ExchangeOption
        /// </summary>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>Number of ExchangeOption</returns>
        public Int32 CountExchangeOption(FilterInfo filterInfo)
        {
            ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
            return (svc.CountExchangeOption(filterInfo));
        }

        /// <summary>
        /// Query the ExchangeOption
        /// </summary>
        /// <param name="pageIndex">Page Numbe to get</param>
        /// <param name="pageSize">Page Size</param>
        /// <param name="sortInfo">Sort to apply</param>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>List of ExchangeOption</returns>
        public ICollection<ExchangeOptionDto> QueryExchangeOption(Int32 pageIndex, Int32 pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Only DataException is turned into a service error here. Other exceptions, and any
            // failure in the Add, Modify, Get or Count calls, reach the caller unchanged.
            try
            {
                ExchangeOptionService svc = new ExchangeOptionService(this.SmartLoyaltyCtx);
                // ToList runs the query inside the try, so a DataException raised while rows are
                // read is still caught and not deferred to the caller.
                return (svc.QueryExchangeOption(pageIndex, pageSize, sortInfo, filterInfo).Select(r => ExchangeOptionAdapter.AdaptToExchangeOptionDto(r)).ToList());
            }
            catch (DataException)
            {
                // The original exception is not passed on as the inner exception; callers receive
                // only the FailedConnectDatabase message and code.
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Data context shared by every call on this instance; it must be assigned from outside,
        /// because the class never sets it.
        /// </summary>
        public IDataContext SmartLoyaltyCtx
        {
            get;
            set;
        }

        #endregion

    }
}
