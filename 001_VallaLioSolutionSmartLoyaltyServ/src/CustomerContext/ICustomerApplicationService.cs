/*
 * Declares the customer service in synchronous calls. A customer is named either by its Guid id or
 * by a document pair (uidCode, uidSerie), and cards can also be found by number. Many calls exist
 * in both forms, so a caller that has only the document can still reach movements, cards and
 * pending sign-ups. Paged queries take a page index, a page size, a sort list and an optional
 * filter list, and the customer and account recovery lists have a matching Count call.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.CustomerContext
{
    /// <summary>
    /// Customers, their cards, points and movements; pending sign-ups, account recovery,
    /// recovery codes, unsubscriptions and notifications.
    /// </summary>
    public interface ICustomerApplicationService
    {
        CustomerDto AddCustomer(CustomerAddDto customerInfo);

        CustomerUnsubscriptionDto AddCustomerUnsubscription(CustomerUnsubscriptionDto info);

        CustomerUnsubscriptionDto GetLastCustomerUnsubscriptionUnprocessedByCustomerId(Guid customerId);

        CustomerCardPendingDto AddCustomerCardPending(CustomerCardPendingDto pendingCustomerCardInfo);

        /// <summary>
        /// Only the customer and event type code are required; points, log date and note are null
        /// when left out, and the call reports only success as a bool.
        /// </summary>
        bool AddGiftPointsToCustomer(Guid customerId, string eventTypeCode, int? points = null, DateTimeOffset? logDate = null, string note = null);

        /// <summary>
        /// The pending affiliate add, modify and verify calls and CancelCustomerUnsubscription each
        /// take an extra int vigency beside their data.
        /// </summary>
        CustomerPendingAffiliateDto AddCustomerPendingAffiliate(CustomerPendingAffiliateDto customerPendingAffiliateInfo, int vigency);

        CustomerUnsubscriptionDto CancelCustomerUnsubscription(CustomerUnsubscriptionDto customerUnsubscriptioninfo, int vigency);

        bool DeleteCustomerPendingAffiliate(Guid customerPendingAffiliateId);

        CustomerPendingAffiliateDto ModifyCustomerPengindAffiliate(CustomerPendingAffiliateDto customerPendingAffiliateInto, int vigency);

        CustomerPendingAffiliateDto GetCustomerPendingAffiliateByUid(string uidCode, string uidSerie);

        CustomerOutOfRangeDto AddCustomerOutOfRange(CustomerOutOfRangeDto customerOutOfRangeInfo);

        CustomerPendingAffiliateDto VerifyCustomerPendingAffiliate(string uidCode, string uidSerie, int vigency);

        CustomerNotificationDto AddCustomerNotification(CustomerNotificationDto customerNotificationInfo);

        CustomerDto ModifyCustomer(CustomerDto customerInfo);

        CustomerDto GetCustomer(Guid customerId);

        ICollection<PointLogDto> GetCustomerPoingLog(Guid customerId);

        CustomerDto GetCustomer(string uidCode, string uidSerie);

        ICollection<CardDto> GetCustomerCardList(string uidCode, string uidSerie);

        CustomerAccountRecoveryDto GetCustomerAccountRecovery(int id);

        CustomerDto AddCustomerCard(Guid customerId, CardDto newCustomerCardInfo);

        /// <summary>
        /// QueryCustomer and CountCustomer take the same ICollection&lt;FilterInfo&gt;, so one
        /// filter can give both a page and the total behind it.
        /// </summary>
        ICollection<CustomerDto> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);

        ICollection<CustomerAccountRecoveryDto> QueryCustomerAccountRecovery(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);

        ICollection<CustomerUnsubscriptionDto> QueryCustomerUnsubscription(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);

        /// <summary>
        /// The first GetCustomerForMailing overload returns every match as a bare collection; the
        /// second, with nullable page index and size, wraps a page in CustomerMailingListDto
        /// together with TotalCount.
        /// </summary>
        ICollection<CustomerForMailingDto> GetCustomerForMailing(ICollection<FilterInfo> filterInfo = null);

        CustomerMailingListDto GetCustomerForMailing(int? pageIndex, int? pageSize, ICollection<SortInfo> sortInfo = null, ICollection<FilterInfo> filterInfo = null);

        int CountCustomer(ICollection<FilterInfo> filterInfo = null);

        int CountCustomerAccountRecovery(ICollection<FilterInfo> filterInfo = null);

        /// <summary>
        /// cant is a required int here, while the pending form takes optionalCant as int? and names
        /// the holder by document.
        /// </summary>
        CustomerMovementsDto GetCustomerMovements(Guid customerId, int cant);

        CustomerMovementsDto GetPendingCustomerMovements(string uidCode, string uidSerie, int? optionalCant);

        /// <summary>
        /// The pending form takes nullable dates, while GetCustomerMovementsByDate requires both
        /// dates.
        /// </summary>
        CustomerMovementsDto GetPendingCustomerMovementsByDate(string uidCode, string uidSerie, DateTime? fromDate, DateTime? toDate);

        CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate);

        /// <summary>
        /// Returns CustomerPointsBalanceDto, which adds InitialBalance and FinalBalance for the
        /// range to the movements.
        /// </summary>
        CustomerPointsBalanceDto GetCustomerMovementsWithBalanceByDate(Guid customerId, DateTime fromDate, DateTime toDate);

        CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType);

        /// <summary>
        /// Pending cards can be fetched by number or by document, and by document as the first, the
        /// last, by newest code or unqualified; all of these return CardDto.
        /// </summary>
        CardDto GetFirstPendingCard(string uidCode, string uidSerie);

        CardDto GetPengindCardByNewestSecutiryCode(string uidCode, string uidSerie);

        CustomerFirstPendingSaleDto GetFirstSale(string uidCode, string uidSerie);

        CardDto GetPendingCard(string cardNumber);

        CardDto GetPendingCard(string uidCode, string uidSerie);

        CardDto GetLastPendingCard(string uidCode, string uidSerie);

        FixPendingCardDto ModifyUidInCardPending(FixPendingCardDto fixPendingCardDto);

        bool ModifyGiftPointsInCardPending(CardDto pendingCardInfo);

        CardInfoDto GetCardInfo(string cardNumber);

        CustomerUnsubscriptionDto GetCustomerUnsubscription(int customerUnsubscriptionId);

        CustomerUnsubscriptionDto GetCustomerUnsubscription(string uidCode, string uidSerie);

        DateTimeOffset? GetActivatedDateCard(string uidCode, string uidSerie);

        CardInfoDto GetFirstActivatedCard(string uidCode, string uidSerie);

        bool DeactivateCustomerPendingCard(CardDto cardInfo);

        bool ActivateCardForExchange(string cardNumber, string uidCode, string uidSerie);

        ICollection<HistoryCardDto> GetCustomerHistoryCard(string uidCode, string uidSerie);

        CardPendingAffiliatePointsDto AddCardPendingAffiliatePoints(CardPendingAffiliatePointsDto cardPendingAffiliatePointsInfo);

        /// <summary>
        /// Unlike the other paged queries, this one returns IEnumerable and takes a single
        /// FilterInfo, not a collection.
        /// </summary>
        IEnumerable<CardPendingAffiliatePointsDto> QueryCardPendingAffiliatePoints( int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);

        CardPendingAffiliatePointsDto InvalidateCardPendingAffiliatePoints(CardPendingAffiliatePointsDto cardPendingAffiliatePointsInfo);

        CustomerMovementsDto GetPendingCustomerMovementsByCode(string uidCode, string uidSerie, string operationId, string operationType);

        /// <summary>
        /// Recovery codes are named by card number and document together;
        /// GetNewCustomerRecoveryCode also takes a Guid? branch office and a user code and name.
        /// </summary>
        CustomerRecoveryCodeDto GetCustomerRecoveryCode(string cardNumber, string uidCode, string uidSerie, string recoveryCode);

        CustomerRecoveryCodeDto GetNewCustomerRecoveryCode(string cardNumber, string uidCode, string uidSerie, Guid? branchOfficeCode, string userCode, string userName);

        CustomerRecoveryCodeDto GetCustomerRecoveryCodeExists(string cardNumber, string uidCode, string uidSerie, string recoveryCode);

        /// <summary>
        /// The card number comes as a separate argument, beside the DTO that already has a
        /// CardNumber field.
        /// </summary>
        CustomerAccountRecoveryDto AddCustomerAccountRecovery(CustomerAccountRecoveryDto customerAccountRecoveryInfo, string cardNumber);

        /// <summary>
        /// Accept and Discard return the updated DTO, while Block and Unblock take only the int id
        /// and return bool.
        /// </summary>
        CustomerAccountRecoveryDto AcceptCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto dto);

        CustomerAccountRecoveryDto DiscardCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto dto);

        bool BlockCustomerAccountRecoveryRequest(int id);

        bool UnblockCustomerAccountRecoveryRequest(int id);

        int GetCardsAmount(Guid id);
    }
}
