using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Business.Membership.Service.UserManagement;
using System.Configuration;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.SmartLoyalty.Code;

using VallaLio.Solution.SmartLoyalty.Domain.CardContext;

namespace VallaLio.Solution.SmartLoyalty.Service.CustomerContext
{

    /// <summary>
    /// Customer Application Service
    /// </summary>
    internal class CustomerApplicationService : ICustomerApplicationService
    {
        /// <summary>
        /// Dependency injection of ISmartLoyaltyContext
        /// </summary>
        /// <value>
        /// The context of NLayer.UnitOfWork Layer
        /// </value>
        public IDataContext SmartLoyaltyCtx { get; set; }

        /// <summary>
        /// Gets or sets the User Management Svc.
        /// </summary>
        /// <value>
        /// The User Management Svc.
        /// </value>
        public IUserManagementApplicationService UserManagementSvc { get; set; }


        /// <summary>
        /// Create a new blank customer, then add it to data context
        /// </summary>
        /// <returns>
        /// A blank Customer object
        /// </returns>
        public CustomerDto AddCustomer(CustomerAddDto customerInfo)
        {
            // The user management service is handed to the domain service, which uses it during
            // customer creation.
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerDto(serv.AddCustomer(customerInfo, UserManagementSvc));
        }

        /// <summary>
        /// Adds the Opt-out information of a customer.
        /// </summary>
        /// <param name="info">The customer Opt-out information</param>
        /// <returns>A CustomerUnsubscription object</returns>
        public CustomerUnsubscriptionDto AddCustomerUnsubscription(CustomerUnsubscriptionDto info)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerUnsubscriptionDto(serv.AddCustomerUnsubscription(info));
        }

        /// <summary>
        /// Gets the last customer unsubscription unprocessed by the customer ID.
        /// </summary>
        /// <param name="customerId">The customer ID.</param>
        /// <returns>A CustomerUnsubscription object.</returns>
        public CustomerUnsubscriptionDto GetLastCustomerUnsubscriptionUnprocessedByCustomerId(Guid customerId)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerUnsubscriptionDto(serv.GetLastCustomerUnsubscriptionUnprocessedByCustomerId(customerId));
        }

        /// <summary>
        /// Adds the customer card pending.
        /// </summary>
        /// <param name="pendingCustomerCardInfo">The pending customer card info.</param>
        /// <returns>A CustomerCardPending object</returns>
        public CustomerCardPendingDto AddCustomerCardPending(CustomerCardPendingDto pendingCustomerCardInfo)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCustomerCardPendingDto(serv.AddCustomerCardPending(pendingCustomerCardInfo));
        }

        /// <summary>
        /// Adds the gift points to customer.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="eventTypeCode">The event type code.</param>
        /// <param name="points">The points.</param>
        /// <param name="logDate">The log date.</param>
        /// <param name="note">The note.</param>
        /// <returns>true is a OK, else false.</returns>
        public bool AddGiftPointsToCustomer(
            Guid customerId,
            string eventTypeCode,
            int? points = null,
            DateTimeOffset? logDate = null,
            string note = null)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // The result is true exactly when the service returns a non-null log entry. A null
            // points or logDate is passed on for the service to resolve.
            return serv.AddGiftPointsToCustomer(customerId, eventTypeCode, points, logDate, note) != null;
        }

        /// <summary>
        /// Add a new pending Customer Affiliate, then add it to data context
        /// </summary>
        /// <param name="customerPendingAffiliateInfo">The customer pending affiliate info.</param>
        /// <param name="vigency">The vigency.</param>
        /// <returns>
        /// A blank CustomerPendingAffiliate object
        /// </returns>
        public CustomerPendingAffiliateDto AddCustomerPendingAffiliate(CustomerPendingAffiliateDto customerPendingAffiliateInfo, int vigency)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerPendingAffiliateDto(serv.AddCustomerPendingAffiliate(customerPendingAffiliateInfo, vigency));
        }

        /// <summary>
        /// Cancels the customer unsubscription.
        /// </summary>
        /// <param name="customerUnsubscriptioninfo">The customer unsubscription info.</param>
        /// <param name="vigency">The vigency.</param>
        /// <returns>A CustomerUnsubscriptionObject.</returns>
        public CustomerUnsubscriptionDto CancelCustomerUnsubscription(CustomerUnsubscriptionDto customerUnsubscriptioninfo, int vigency)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerUnsubscriptionDto(serv.CancelCustomerUnsubscription(customerUnsubscriptioninfo, vigency));
        }

        /// <summary>
        /// Delete a Customer pending affiliate
        /// </summary>
        /// <param name="customerPendingAffiliateId">A customerPendingAffiliate object</param>
        /// <returns>A boolean result</returns>
        public bool DeleteCustomerPendingAffiliate(Guid customerPendingAffiliateId)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.DeleteCustomerPendingAffiliate(customerPendingAffiliateId);
        }

        /// <summary>
        /// Modifies the customer pending affiliate, this method can update uidcode or uidserie because are simple pass to bd for update instead they are identifiers.
        /// </summary>
        /// <param name="customerPendingAffiliateInto">The customer pending affiliate into.</param>
        /// <param name="vigency">The vigency.</param>
        /// <returns>A customerPendingAffiliates object</returns>
        public CustomerPendingAffiliateDto ModifyCustomerPengindAffiliate(CustomerPendingAffiliateDto customerPendingAffiliateInto, int vigency)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerPendingAffiliateDto(serv.ModifyCustomerPengindAffiliate(customerPendingAffiliateInto, vigency));
        }

        /// <summary>
        /// Gets the customer pending affiliate by uid.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns>A customerPendingAffiliates object</returns>
        public CustomerPendingAffiliateDto GetCustomerPendingAffiliateByUid(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerPendingAffiliateDto(serv.GetCustomerPendingAffiliateByUid(uidCode, uidSerie));
        }

        /// <summary>
        /// Add a new Customer Out Of Range.
        /// </summary>
        /// <param name="customerOutOfRangeInfo">The customer out of range info.</param>
        /// <returns></returns>
        public CustomerOutOfRangeDto AddCustomerOutOfRange(CustomerOutOfRangeDto customerOutOfRangeInfo)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerOutOfRangeDto(serv.AddCustomerOutOfRange(customerOutOfRangeInfo));
        }

        /// <summary>
        /// Verifies if the customer pending affiliate exists and returns it
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="vigency">The vigency.</param>
        /// <returns></returns>
        public CustomerPendingAffiliateDto VerifyCustomerPendingAffiliate(string uidCode, string uidSerie, int vigency)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerPendingAffiliateDto(serv.VerifyCustomerPendingAffiliate(uidCode, uidSerie, vigency));
        }

        /// <summary>
        /// Add a new Customer Notification
        /// </summary>
        /// <param name="customerNotificationInfo">The customer notification info.</param>
        /// <returns>
        /// A CustomerNotification object
        /// </returns>
        public CustomerNotificationDto AddCustomerNotification(CustomerNotificationDto customerNotificationInfo)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerNotificationDto(serv.AddCustomerNotification(customerNotificationInfo));
        }

        /// <summary>
        /// Modify a customer data
        /// </summary>
        /// <param name="customerInfo">A Customer object</param>
        /// <returns>
        /// A Customer object
        /// </returns>
        public CustomerDto ModifyCustomer(CustomerDto customerInfo)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // Both campaign settings are read before the customer service runs. A malformed points
            // setting therefore aborts the modification before any customer data is touched.
            return CustomerAdapter.AdaptToCustomerDto(serv.ModifyCustomer(customerInfo, UserManagementSvc, GetCampaignBenefitsDescription(), GetCampaignBenefitsPoints()));
        }

        /// <summary>
        /// Reads the "CampaignBenefitsPoints" app setting on every call. A missing key yields 0,
        /// while a present but non-numeric value makes int.Parse throw a FormatException, so a bad
        /// config value fails the whole ModifyCustomer call.
        /// </summary>
        private int? GetCampaignBenefitsPoints()
        {
            string campaignBenefitsPoints = ConfigurationManager.AppSettings["CampaignBenefitsPoints"];

            return campaignBenefitsPoints == null ? 0 : int.Parse(campaignBenefitsPoints);
        }

        /// <summary>
        /// Reads the "CampaignBenefitsDescription" app setting on every call. A missing key yields
        /// an empty string rather than null, so the customer service always receives a non-null
        /// description.
        /// </summary>
        private string GetCampaignBenefitsDescription()
        {
            string campaignBenefitsDescription = ConfigurationManager.AppSettings["CampaignBenefitsDescription"];

            return campaignBenefitsDescription == null ? string.Empty : campaignBenefitsDescription;
        }

        /// <summary>
        /// Gets Customer data and his Cards.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>
        /// The Customer
        /// </returns>
        public CustomerDto GetCustomer(Guid customerId)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerDto(serv.GetCustomer(customerId));
        }

        /// <summary>
        /// Gets the customer point log.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <returns>A list of PointLogDto</returns>
        public ICollection<PointLogDto> GetCustomerPoingLog(Guid customerId)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetCustomerPoingLog(customerId).Select(r => CustomerAdapter.AdaptToPointLogDto(r)).ToList();
        }

        /// <summary>
        /// Gets Customer data and his Cards.
        /// </summary>
        /// <param name="uidCode">The UID code.</param>
        /// <param name="uidSerie">The UID serie.</param>
        /// <returns>
        /// The Customer
        /// </returns>
        public CustomerDto GetCustomer(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerDto(serv.GetCustomer(uidCode, uidSerie));
        }

        /// <summary>
        /// Gets the customer card list.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns>A list of CardDto</returns>
        public ICollection<CardDto> GetCustomerCardList(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // The customer's Cards collection is read directly, so this method expects the uid
            // pair to resolve to an existing customer.
            Customer customer = serv.GetCustomer(uidCode, uidSerie);

            // Each entry in Cards is a link object, and the card itself is reached through its
            // Card property.
            return customer.Cards.Select(c => CardAdapter.AdaptToCardDto(c.Card)).ToList();
        }

        /// <summary>
        /// Gets the customer account recovery.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public CustomerAccountRecoveryDto GetCustomerAccountRecovery(int id)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerAccountRecoveryDto(serv.GetCustomerAccountRecovery(id));
        }

        /// <summary>
        /// Adds a card to an existing customer
        /// </summary>
        /// <param name="customerId">Customer id </param>
        /// <param name="newCustomerCardInfo">Card information</param>
        /// <returns>
        /// The modified Customer
        /// </returns>
        public CustomerDto AddCustomerCard(Guid customerId, CardDto newCustomerCardInfo)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);

            return CustomerAdapter.AdaptToCustomerDto(serv.AddCustomerCard(customerId, newCustomerCardInfo));
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="pageIndex">Default <see cref="Nullable"/> Must be a not negative number.</param>
        /// <param name="pageSize">Default <see cref="Nullable"/> 10 Must be grater tan zero.</param>
        /// <param name="sortInfo">Default <see cref="Nullable"/> Represents the columns information for sorting the collection of data.</param>
        /// <param name="filterInfo">Default <see cref="Nullable"/> Contains the start number of select content the columns information for filters the collection of data.</param>
        /// <returns>An IEnumerable interface with the resulting count.</returns>
        /// <exception cref="DistributedServiceException">
        /// </exception>
        public ICollection<CustomerDto> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                // Every method creates a new domain service over the same injected
                // SmartLoyaltyCtx. All services in one request therefore share a single data
                // context and its tracked entities.
                CustomerService serv = new CustomerService(SmartLoyaltyCtx);
                // ToList runs the query inside the try block. Database errors raised during
                // enumeration are then caught here and not later by the caller.
                return serv.QueryCustomer(pageIndex, pageSize, sortInfo, filterInfo).Select(r => CustomerAdapter.AdaptToCustomerDto(r)).ToList();
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="pageIndex">Default <see cref="Nullable"/> Must be a not negative number.</param>
        /// <param name="pageSize">Default <see cref="Nullable"/> 10 Must be grater tan zero.</param>
        /// <param name="sortInfo">Default <see cref="Nullable"/> Represents the columns information for sorting the collection of data.</param>
        /// <param name="filterInfo">Default <see cref="Nullable"/> Contains the start number of select content the columns information for filters the collection of data.</param>
        /// <returns>An IEnumerable interface with the resulting count.</returns>
        /// <exception cref="DistributedServiceException">
        /// </exception>
        public ICollection<CustomerAccountRecoveryDto> QueryCustomerAccountRecovery(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                CustomerService serv = new CustomerService(SmartLoyaltyCtx);
                return serv.QueryCustomerAccountRecovery(pageIndex, pageSize, sortInfo, filterInfo).Select(r => CustomerAdapter.AdaptToCustomerAccountRecoveryDto(r)).ToList();
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="pageIndex">Default <see cref="Nullable"/> Must be a not negative number.</param>
        /// <param name="pageSize">Default <see cref="Nullable"/> 10 Must be grater tan zero.</param>
        /// <param name="sortInfo">Default <see cref="Nullable"/> Represents the columns information for sorting the collection of data.</param>
        /// <param name="filterInfo">Default <see cref="Nullable"/> Contains the start number of select content the columns information for filters the collection of data.</param>
        /// <returns>An IEnumerable interface with the resulting count.</returns>
        /// <exception cref="DistributedServiceException">
        /// </exception>
        public ICollection<CustomerUnsubscriptionDto> QueryCustomerUnsubscription(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                CustomerService serv = new CustomerService(SmartLoyaltyCtx);
                return serv.QueryCustomerUnsubscription(pageIndex, pageSize, sortInfo, filterInfo).Select(r => CustomerAdapter.AdaptToCustomerUnsubscriptionDto(r)).ToList();
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Gets the customer for mailing.
        /// </summary>
        /// <param name="filterInfo">The filter info.</param>
        /// <returns></returns>
        public ICollection<CustomerForMailingDto> GetCustomerForMailing(ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                CustomerService serv = new CustomerService(SmartLoyaltyCtx);
                return serv.GetCustomerForMailing(filterInfo).Select(r => CustomerAdapter.AdaptToCustomerForMailingDto(r)).ToList();
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Gets the customer for mailing.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="sortInfo">The sort info.</param>
        /// <param name="filterInfo">The filter info.</param>
        /// <returns></returns>
        /// <exception cref="DistributedServiceException"></exception>
        public CustomerMailingListDto GetCustomerForMailing(int? pageIndex, int? pageSize, ICollection<SortInfo> sortInfo = null, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                CustomerService serv = new CustomerService(SmartLoyaltyCtx);
                // The paged mailing overload returns the service result as it is, with no adapter
                // step. Null pageIndex and pageSize are passed on, so the service decides what
                // they mean.
                return serv.GetCustomerForMailingResult(pageIndex, pageSize, sortInfo, filterInfo);
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Count number of rows in a query for Customer.
        /// </summary>
        /// <param name="filterInfo">Default <see cref="Nullable"/> Contains the start number of select content the columns information for filters the collection of data.</param>
        /// <returns>An IEnumerable interface with the resulting count.</returns>
        public int CountCustomer(ICollection<FilterInfo> filterInfo = null)
        {
            // Unlike the query methods, the count methods have no DataException translation. A
            // database failure reaches the caller as the raw exception.
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.CountCustomer(filterInfo);
        }

        /// <summary>
        /// Count number of rows in a query for CustomerAccountRecovery.
        /// </summary>
        /// <param name="filterInfo">Default <see cref="Nullable"/> Contains the start number of select content the columns information for filters the collection of data.</param>
        /// <returns>An IEnumerable interface with the resulting count.</returns>
        public int CountCustomerAccountRecovery(ICollection<FilterInfo> filterInfo = null)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.CountCustomerAccountRecovery(filterInfo);
        }

        /// <summary>
        /// Gets list of client movements.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="cant">Cantidad de registros.</param>
        /// <returns>
        /// list of client movements.
        /// </returns>
        /// <exception cref="BusinessRuleException">Customer not found or Movements not found</exception>
        public CustomerMovementsDto GetCustomerMovements(Guid customerId, int cant)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetCustomerMovements(customerId, cant);
        }

        /// <summary>
        /// Gets client movement pending.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="optionalCant">The quantity the movements, this parameter is optional.</param>
        /// <returns></returns>
        public CustomerMovementsDto GetPendingCustomerMovements(string uidCode, string uidSerie, int? optionalCant)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetPendingCustomerMovements(uidCode, uidSerie, optionalCant);
        }

        /// <summary>
        /// Gets client movements pending by date period.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns></returns>
        public CustomerMovementsDto GetPendingCustomerMovementsByDate(string uidCode, string uidSerie, DateTime? fromDate, DateTime? toDate)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // Each DateTime is widened to DateTimeOffset only when it has a value, and a missing
            // bound stays null. A Utc-kind value gets offset zero, while a Local or Unspecified
            // value gets the machine's local offset. For example, 10:00 Unspecified on a UTC-5
            // server becomes 10:00-05:00.
            return serv.GetPendingCustomerMovementsByDate(uidCode, uidSerie, fromDate.HasValue ? (DateTimeOffset?)fromDate.Value : null,
                 toDate.HasValue ? (DateTimeOffset?)toDate.Value : null);
        }

        /// <summary>
        /// Gets client movements by date period.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="fromDate">from date.</param>
        /// <param name="toDate">to date.</param>
        /// <returns></returns>
        public CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // Here the DateTime arguments go to the service as they are, unlike the
            // pending-movements overload, which converts them to DateTimeOffset first.
            return serv.GetCustomerMovementsByDate(customerId, fromDate, toDate);
        }

        /// <summary>
        /// Gets client movements by date period.
        /// </summary>
        /// <param name="customerId">Customer id.</param>
        /// <param name="fromDate">from date.</param>
        /// <param name="toDate">to date.</param>
        /// <returns>Customer movements.</returns>
        public CustomerPointsBalanceDto GetCustomerMovementsWithBalanceByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetCustomerMovementsWithBalanceByDate(customerId, fromDate, toDate);
        }

        /// <summary>
        /// Gets the customer movements by code.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="operationId">The operation id.</param>
        /// <param name="operationType">Type of the operation.</param>
        /// <returns></returns>
        public CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetCustomerMovementsByCode(customerId, operationId, operationType);
        }

        /// <summary>
        /// Gets the first pending card.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CardDto GetFirstPendingCard(string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            CardPendingAffiliate cardPending = serv.GetFirstCardPendingAffiliate(uidCode, uidSerie);

            // Null is returned both when no pending affiliation exists and when one exists without
            // a card. The adapter is only called with a real card.
            if (cardPending != null && cardPending.Card != null)
                return CardAdapter.AdaptToCardDto(cardPending.Card);

            return null;
        }

        /// <summary>
        /// Gets the pending card by newest secutiry code.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CardDto GetPengindCardByNewestSecutiryCode(string uidCode, string uidSerie)
        {
            var cardSvc = new CardService(SmartLoyaltyCtx);

            CardPendingAffiliate cardPending = cardSvc.GetPengindCardByNewestSecutiryCode(uidCode, uidSerie);
            // Only a missing pending record is checked here before its Card is passed to the
            // adapter.
            return cardPending == null ? null : CardAdapter.AdaptToCardDto(cardPending.Card);
        }


        /// <summary>
        /// Gets the first sale.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CustomerFirstPendingSaleDto GetFirstSale(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetFirstSale(uidCode, uidSerie);
        }

        /// <summary>
        /// Gets the pending card.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <returns></returns>
        public CardDto GetPendingCard(string cardNumber)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCardDto(serv.GetCardPendingAffiliate(cardNumber));
        }

        public CardDto GetPendingCard(string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCardDto(serv.GetCardPendingAffiliate(uidCode, uidSerie));
        }

        /// <summary>
        /// Gets the last pending card.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CardDto GetLastPendingCard(string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            // The same service call as GetPendingCard(uidCode, uidSerie) is used here, but the
            // Card is unwrapped before adapting, with the same null handling as
            // GetFirstPendingCard.
            CardPendingAffiliate cardPending = serv.GetCardPendingAffiliate(uidCode, uidSerie);

            if (cardPending != null && cardPending.Card != null)
                return CardAdapter.AdaptToCardDto(cardPending.Card);

            return null;
        }

        /// <summary>
        /// Modifies the UID code and serie in card pending.
        /// </summary>
        /// <param name="fixPendingCardDto">The fix pending card dto.</param>
        /// <returns></returns>
        public FixPendingCardDto ModifyUidInCardPending(FixPendingCardDto fixPendingCardDto)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToFixPendingCardDto(serv.ModifyUidInCardPending(fixPendingCardDto));
        }

        /// <summary>
        /// Modify the gift points in a pending card
        /// </summary>
        /// <param name="pendingCardInfo">The pending card info.</param>
        /// <returns></returns>
        public Boolean ModifyGiftPointsInCardPending(CardDto pendingCardInfo)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            // The result is true exactly when the service returns a non-null pending record.
            return serv.ModifyGiftPointsInCardPending(pendingCardInfo) != null;
        }

        /// <summary>
        /// Gets cards information
        /// </summary>
        /// <param name="cardNumber">Card identifier.</param>
        /// <returns>
        /// Customer card information.
        /// </returns>
        public CardInfoDto GetCardInfo(String cardNumber)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            // The second argument is passed as false to the card lookup for this read-only info
            // query.
            return CardAdapter.AdaptToCardInfoDto(serv.GetCard(cardNumber, false));
        }

        /// <summary>
        /// Gets the customer unsubscription.
        /// </summary>
        /// <param name="customerUnsubscriptionId">The customer unsubscription id.</param>
        /// <returns></returns>
        public CustomerUnsubscriptionDto GetCustomerUnsubscription(Int32 customerUnsubscriptionId)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerUnsubscriptionDto(serv.GetCustomerUnsubscription(customerUnsubscriptionId));
        }

        /// <summary>
        /// Gets the customer unsubscription.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CustomerUnsubscriptionDto GetCustomerUnsubscription(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerUnsubscriptionDto(serv.GetCustomerUnsubscription(uidCode, uidSerie));
        }

        /// <summary>
        /// Gets the activated date card.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public DateTimeOffset? GetActivatedDateCard(string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return serv.GetActivatedDateCard(uidCode, uidSerie);
        }

        /// <summary>
        /// Gets the first activated card.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public CardInfoDto GetFirstActivatedCard(string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCardInfoDto(serv.GetFirstActivatedCard(uidCode, uidSerie));
        }

        /// <summary>
        /// Deactivate a card pending
        /// </summary>
        /// <param name="cardInfo">The card info.</param>
        /// <returns></returns>
        public bool DeactivateCustomerPendingCard(CardDto cardInfo)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return serv.DeactivateCustomerPendingCard(cardInfo);
        }

        /// <summary>
        /// Activates the card for exchange.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns>A boolean result</returns>
        public bool ActivateCardForExchange(String cardNumber, string uidCode, string uidSerie)
        {
            CardService serv = new CardService(SmartLoyaltyCtx);
            return serv.ActivateCardForExchange(cardNumber, uidCode, uidSerie);
        }

        /// <summary>
        /// Gets the customer history card.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <returns></returns>
        public ICollection<HistoryCardDto> GetCustomerHistoryCard(string uidCode, string uidSerie)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // The same lookup rule applies here: the uid pair must resolve to a customer, and
            // every linked card must have a BranchOffice.
            Customer customer = serv.GetCustomer(uidCode, uidSerie);

            // The branch office is shown as "Code / Name". For example, code "015" and name
            // "Centro" give "015 / Centro".
            return customer.Cards.Select(customerCard => new
            {
                customerCard,
                branchOffice = String.Format("{0} / {1}", customerCard.Card.BranchOffice.Code, customerCard.Card.BranchOffice.Name)
            }).Select(c => new HistoryCardDto
            {
                Id = c.customerCard.Card.Id,
                ActivatedDate = c.customerCard.Card.ActivatedDate,
                DeactivatedDate = c.customerCard.Card.DeactivatedDate,
                Number = c.customerCard.Card.Number,
                BranchOffice = c.branchOffice
            }).ToList();
        }

        /// <summary>
        /// Adds the card pending affiliate points.
        /// </summary>
        /// <param name="cardPendingAffiliatePointsInfo">The card pending affiliate points info.</param>
        /// <returns></returns>
        public CardPendingAffiliatePointsDto AddCardPendingAffiliatePoints(CardPendingAffiliatePointsDto cardPendingAffiliatePointsInfo)
        {
            var serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCardPendingAffiliatePointsDto(serv.AddCardPendingAffiliatePoints(cardPendingAffiliatePointsInfo));
        }

        /// <summary>
        /// Queries the card pending affiliate points.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="sortInfo">The sort info.</param>
        /// <param name="filterInfo">The filter info.</param>
        /// <returns></returns>
        /// <exception cref="DistributedServiceException"></exception>
        public IEnumerable<CardPendingAffiliatePointsDto> QueryCardPendingAffiliatePoints(
            int pageIndex,
            int pageSize,
            ICollection<SortInfo> sortInfo,
            FilterInfo filterInfo = null)
        {
            try
            {
                var serv = new CardService(SmartLoyaltyCtx);
                // This query takes a single FilterInfo, not a collection as in the other queries.
                // The list is materialised inside the try block for the same translation of
                // DataException.
                return serv.QueryCardPendingAffiliatePoints(pageIndex, pageSize, sortInfo, filterInfo)
                    .Select(r => CardAdapter.AdaptToCardPendingAffiliatePointsDto(r)).ToList();
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Updates the status of the card pending affiliate points.
        /// </summary>
        /// <param name="cardPendingAffiliatePointsInfo">The cards pending affiliate points info.</param>
        /// <returns></returns>
        public CardPendingAffiliatePointsDto InvalidateCardPendingAffiliatePoints(CardPendingAffiliatePointsDto cardPendingAffiliatePointsInfo)
        {
            var serv = new CardService(SmartLoyaltyCtx);
            return CardAdapter.AdaptToCardPendingAffiliatePointsDto(serv.InvalidateCardPendingAffiliatePoints(cardPendingAffiliatePointsInfo));
        }

        /// <summary>
        /// Gets the pending customer movements by code.
        /// </summary>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="operationId">The operation id.</param>
        /// <param name="operationType">Type of the operation.</param>
        /// <returns></returns>
        public CustomerMovementsDto GetPendingCustomerMovementsByCode(string uidCode, string uidSerie, string operationId, string operationType)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetPendingCustomerMovementsByCode(uidCode, uidSerie, operationId, operationType);
        }

        /// <summary>
        /// Gets the customer recovery code.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="recoveryCode">The recovery code.</param>
        /// <returns></returns>
        public CustomerRecoveryCodeDto GetCustomerRecoveryCode(string cardNumber, string uidCode, string uidSerie, string recoveryCode)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerRecoveryCodeDto(serv.GetRecoveryCode(cardNumber, uidCode, uidSerie, recoveryCode));
        }

        /// <summary>
        /// New customer recovery code.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="branchOfficeCode">The branch office code.</param>
        /// <param name="userCode">The user code.</param>
        /// <param name="userName">The user name.</param>
        /// <returns></returns>
        public CustomerRecoveryCodeDto GetNewCustomerRecoveryCode(string cardNumber, string uidCode, string uidSerie, Guid? branchOfficeCode, string userCode, string userName)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            // When a branch office code is present it is unwrapped, and otherwise null is passed
            // explicitly. Both paths call the same NewRecoveryCode.
            if (branchOfficeCode.HasValue)
                return CustomerAdapter.AdaptToCustomerRecoveryCodeDto(serv.NewRecoveryCode(cardNumber, uidCode, uidSerie, branchOfficeCode.Value, userCode, userName));
            return CustomerAdapter.AdaptToCustomerRecoveryCodeDto(serv.NewRecoveryCode(cardNumber, uidCode, uidSerie, null, userCode, userName));
        }

        /// <summary>
        /// Gets the recovery code.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="uidCode">The uid code.</param>
        /// <param name="uidSerie">The uid serie.</param>
        /// <param name="recoveryCode">The recovery code.</param>
        /// <returns></returns>
        public CustomerRecoveryCodeDto GetCustomerRecoveryCodeExists(string cardNumber, string uidCode, string uidSerie, string recoveryCode)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            CustomerRecoveryCode customerRecoveryCode = serv.GetRecoveryCodeExists(cardNumber, uidCode, uidSerie, recoveryCode);

            // Null from the service is returned as null, so the adapter never receives a missing
            // code.
            if (customerRecoveryCode == null)
                return null;
            return CustomerAdapter.AdaptToCustomerRecoveryCodeDto(customerRecoveryCode);
        }

        /// <summary>
        /// Adds the customer account recovery.
        /// </summary>
        /// <param name="customerAccountRecoveryInfo">The customer account recovery information.</param>
        /// <param name="cardNumber">The card number.</param>
        /// <returns>
        /// A customerAccountRecoveryInfo object
        /// </returns>
        public CustomerAccountRecoveryDto AddCustomerAccountRecovery(CustomerAccountRecoveryDto customerAccountRecoveryInfo, string cardNumber)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            CustomerAccountRecovery customerAccountRecovery = serv.AddCustomerAccountRecovery(customerAccountRecoveryInfo, cardNumber);

            // A null result from the service means no recovery request was created, and it is
            // passed on as null.
            if (customerAccountRecovery == null)
                return null;
            return CustomerAdapter.AdaptToCustomerAccountRecoveryDto(customerAccountRecovery);
        }

        /// <summary>
        /// Accepts the customer account recovery request.
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <returns></returns>
        public CustomerAccountRecoveryDto AcceptCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto dto)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerAccountRecoveryDto(serv.AcceptCustomerAccountRecoveryRequest(dto));
        }

        /// <summary>
        /// Discards the customer account recovery request.
        /// </summary>
        /// <param name="dto">The dto.</param>
        /// <returns></returns>
        public CustomerAccountRecoveryDto DiscardCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto dto)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return CustomerAdapter.AdaptToCustomerAccountRecoveryDto(serv.DiscardCustomerAccountRecoveryRequest(dto));
        }

        /// <summary>
        /// Blocks the customer account recovery request.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public bool BlockCustomerAccountRecoveryRequest(int id)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.BlockCustomerAccountRecoveryRequest(id);
        }

        /// <summary>
        /// Unblocks the customer account recovery request.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public bool UnblockCustomerAccountRecoveryRequest(int id)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.UnblockCustomerAccountRecoveryRequest(id);
        }

        /// <summary>
        /// Gets the cards amount.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int GetCardsAmount(Guid id)
        {
            CustomerService serv = new CustomerService(SmartLoyaltyCtx);
            return serv.GetCardsAmount(id);
        }
    }
}
