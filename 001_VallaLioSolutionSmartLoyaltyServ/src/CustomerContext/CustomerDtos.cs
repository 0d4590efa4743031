using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;

namespace VallaLio.Solution.SmartLoyalty.Service.CustomerContext
{
    /// <summary>A customer: person data, account, points balance and cards (ActiveCard is the newest activated).</summary>
    public class CustomerDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid RegisterById { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public int Points { get; set; }
        public PersonDto Person { get; set; }
        public CardDto ActiveCard { get; set; }
        public ICollection<CardDto> Cards { get; set; }
    }

    /// <summary>Registration of a customer: person, first card, branch office and user account.</summary>
    public class CustomerAddDto
    {
        public PersonDto Person { get; set; }
        public string CardNumber { get; set; }
        public Guid RegisterById { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CardDto
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        public string DeactivateNote { get; set; }
        public string Holder { get; set; }
        public DateTime? ValidSince { get; set; }
        public DateTime? ValidTo { get; set; }
        public string VerifyCode { get; set; }
        public bool ExchangeActivated { get; set; }
        public Guid BranchOfficeId { get; set; }
        /// <summary>Gift points of a pending card (ModifyGiftPointsInCardPending).</summary>
        public int? GiftPoints { get; set; }
    }

    /// <summary>A card with its owner: the customer, or the document of a pending sign-up.</summary>
    public class CardInfoDto
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        public DateTime? ValidSince { get; set; }
        public DateTime? ValidTo { get; set; }
        public bool ExchangeActivated { get; set; }
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public bool Pending { get; set; }
    }

    public class HistoryCardDto
    {
        public Guid Id { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        public string Number { get; set; }
        /// <summary>"Code / Name" of the branch office that gave the card.</summary>
        public string BranchOffice { get; set; }
    }

    /// <summary>A card handed to a document that is not a customer yet.</summary>
    public class CustomerCardPendingDto
    {
        public Guid Id { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerCardId { get; set; }
        public int GiftPoints { get; set; }
        public DateTimeOffset? TokenDate { get; set; }
    }

    /// <summary>The corrected document (UidCode, UidSerie) of the pending card CardNumber.</summary>
    public class FixPendingCardDto
    {
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
    }

    /// <summary>Points held for a pending card until its holder becomes a customer.</summary>
    public class CardPendingAffiliatePointsDto
    {
        public int Id { get; set; }
        public Guid CardPendingAffiliateId { get; set; }
        public string CardNumber { get; set; }
        public int Points { get; set; }
        public string Description { get; set; }
        public DateTimeOffset LogDate { get; set; }
        public DateTimeOffset? InvalidatedDate { get; set; }
    }

    /// <summary>Data of a sign-up not yet tied to a card; in force for a number of days from ActivatedDate.</summary>
    public class CustomerPendingAffiliateDto
    {
        public Guid Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
    }

    /// <summary>An opt-out request of a customer; it can be canceled while in force and not processed.</summary>
    public class CustomerUnsubscriptionDto
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string Reason { get; set; }
        public DateTimeOffset RequestDate { get; set; }
        public DateTimeOffset? ProcessedDate { get; set; }
        public DateTimeOffset? CanceledDate { get; set; }
    }

    /// <summary>A person who asked to join but is outside the programme's range.</summary>
    public class CustomerOutOfRangeDto
    {
        public int Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public DateTimeOffset RegisterDate { get; set; }
        public string Note { get; set; }
    }

    public class CustomerNotificationDto
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Data { get; set; }
        public DateTimeOffset NotificationDate { get; set; }
        public string NotificationTypeCode { get; set; }
    }

    public class PointLogDto
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public int Points { get; set; }
        public DateTimeOffset LogDate { get; set; }
        public string EventTypeCode { get; set; }
        public string Note { get; set; }
    }

    /// <summary>A request to recover the account of the customer that holds CardNumber (StateCode: CodeConst.AccountRecoveryState).</summary>
    public class CustomerAccountRecoveryDto
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string Email { get; set; }
        public string StateCode { get; set; }
        public bool Blocked { get; set; }
        public DateTimeOffset RequestDate { get; set; }
        public DateTimeOffset? ResolvedDate { get; set; }
        public string Note { get; set; }
    }

    /// <summary>An account recovery code, in clear text.</summary>
    public class CustomerRecoveryCodeDto
    {
        public int Id { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string RecoveryCode { get; set; }
        public DateTimeOffset GeneratedDate { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public string UserCode { get; set; }
        public string UserName { get; set; }
    }

    public class CustomerForMailingDto
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public int Points { get; set; }
    }

    /// <summary>A page of the mailing list with the count of all that match.</summary>
    public class CustomerMailingListDto
    {
        public int TotalCount { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        public ICollection<CustomerForMailingDto> Customers { get; set; }
    }

    /// <summary>One points movement; OperationType/OperationId name the sale or exchange, else the event.</summary>
    public class CustomerMovementDto
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public int Points { get; set; }
        /// <summary>The balance after this movement (movements with balance only).</summary>
        public int Balance { get; set; }
        public string EventTypeCode { get; set; }
        public string Note { get; set; }
        public string OperationType { get; set; }
        public string OperationId { get; set; }
    }

    public class CustomerMovementsDto
    {
        public Guid? CustomerId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        /// <summary>The points balance (of all movements, not only those listed).</summary>
        public int Points { get; set; }
        public ICollection<CustomerMovementDto> Movements { get; set; }
    }

    public class CustomerPointsBalanceDto
    {
        public Guid CustomerId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int InitialBalance { get; set; }
        public int FinalBalance { get; set; }
        public ICollection<CustomerMovementDto> Movements { get; set; }
    }

    public class CustomerFirstPendingSaleDto
    {
        public int SaleId { get; set; }
        public DateTimeOffset? SaleDate { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string CardNumber { get; set; }
        public int Points { get; set; }
    }
}
