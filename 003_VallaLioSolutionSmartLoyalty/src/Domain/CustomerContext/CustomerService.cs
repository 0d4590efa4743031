/*
 * Runs the customer side of the loyalty programme over one data context. It registers customers
 * with cards and membership accounts, and records points as a log whose sum is the balance. It
 * builds movement lists and running balances from that log and from sales and exchanges. It also
 * handles sign-ups kept pending for a number of days, opt-out requests, recovery requests and
 * recovery codes. Write methods change entities and call SaveChanges before returning, and some
 * call other methods that save on their own, so one operation can span several saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Cryptography;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>
    /// Customers, their cards and points; pending sign-ups, unsubscriptions, account recovery and
    /// recovery codes. Dates are stored in UTC; recovery codes are stored encoded (Crypto mode 0).
    /// </summary>
    public class CustomerService
    {
        /// <summary>
        /// All queries and saves go through this context; CardService creates this service over its
        /// own context, so both work on the one context.
        /// </summary>
        private readonly IDataContext ctx;

        public CustomerService(IDataContext ctx)
        {
            this.ctx = ctx;
        }

        /// <summary>Filter specs of customer queries that name person or card data.</summary>
        public static class SpecificationKeys
        {
            /// <summary>
            /// These spec values are handled by FilterCustomers itself, joining through Person or
            /// Cards; any other spec falls through to the generic FilterBy extension.
            /// </summary>
            public const string UidCode = "UidCode";
            public const string UidSerie = "UidSerie";
            public const string FirstName = "FirstName";
            public const string LastName = "LastName";
            public const string Email = "Email";
            public const string CardNumber = "CardNumber";
        }

        #region Customers

        /// <summary>
        /// Registers the person as a customer with the card CardNumber (new, or one not yet
        /// assigned) and a user account in the membership service.
        /// </summary>
        public Customer AddCustomer(CustomerAddDto customerInfo, IUserManagementApplicationService userManagementSvc)
        {
            PersonDto personInfo = customerInfo.Person;
            // A customer with the same document ends the call before any card or user is touched.
            if (GetCustomer(personInfo.UidCode, personInfo.UidSerie) != null)
                throw BusinessRulesCode.CustomerExists.NewBusinessException();
            // A card that exists without a customer link is reused, even one pending for a
            // sign-up; AttachCard then ties that pending record to the new link.
            Card card = ctx.Query<Card>().FirstOrDefault(c => c.Number == customerInfo.CardNumber);
            if (card != null && card.CustomerCard != null)
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();

            // The membership user is created before this method's SaveChanges. Without a UserName,
            // the document code and series are joined; for example, code 12345678 and series A
            // give 12345678A.
            UserDto user = userManagementSvc.AddUser(new UserDto
            {
                UserName = customerInfo.UserName ?? personInfo.UidCode + personInfo.UidSerie,
                Password = customerInfo.Password,
                Email = personInfo.Email,
                IsActive = true
            });
            // An existing person with the document is reused and overwritten with the DTO's data;
            // otherwise a new one is made.
            Person person = ctx.Query<Person>().FirstOrDefault(p => p.UidCode == personInfo.UidCode && p.UidSerie == personInfo.UidSerie) ?? new Person();
            CopyPerson(personInfo, person);

            // Cards and PointsLog start as empty lists because AttachCard adds to Cards and the
            // Points balance sums PointsLog.
            var customer = new Customer
            {
                Person = person,
                UserId = user.Id,
                RegisterById = customerInfo.RegisterById,
                CreatedDate = DateTimeOffset.UtcNow,
                FormDate = customerInfo.FormDate,
                Cards = new List<CustomerCard>(),
                PointsLog = new List<CustomerPointsLog>()
            };
            // The registering branch office also becomes the card's branch office when the card is
            // created here.
            AttachCard(customer, card, new CardDto { Number = customerInfo.CardNumber, BranchOfficeId = customerInfo.RegisterById });
            // The customer is added after AttachCard has linked the card, so one SaveChanges
            // writes person, card, link and customer together.
            ctx.Add(customer);
            ctx.SaveChanges();
            return customer;
        }

        /// <summary>
        /// Turns the sign-up into a customer of the branch office with the card (see AddCustomer),
        /// enrolled by enrolledId, grants the campaign benefit points and drops the sign-up.
        /// </summary>
        public Customer AffiliatePendingCustomer(CustomerPendingAffiliate pending, string cardNumber, Guid branchOfficeId, Guid? enrolledId,
            IUserManagementApplicationService userManagementSvc, int campaignBenefitsPoints, string campaignBenefitsDescription)
        {
            // Goes through AddCustomer, so the same customer and card checks apply. No UserName or
            // Password is passed, so the user name becomes the joined document.
            Customer customer = AddCustomer(new CustomerAddDto
            {
                Person = new PersonDto
                {
                    UidCode = pending.UidCode, UidSerie = pending.UidSerie, FirstName = pending.FirstName, LastName = pending.LastName,
                    Email = pending.Email, GenderCode = pending.GenderCode, BirthDate = pending.BirthDate
                },
                CardNumber = cardNumber,
                RegisterById = branchOfficeId
            }, userManagementSvc);
            // EnrolledId is set on the already saved customer and is written by the next
            // SaveChanges, which one of the calls below performs when it finds its record.
            customer.EnrolledId = enrolledId;
            // Zero or negative benefit points grant nothing.
            if (campaignBenefitsPoints > 0)
                AddGiftPointsToCustomer(customer.Id, CodeConst.PointsEventType.CampaignBenefit.Code, campaignBenefitsPoints, null, campaignBenefitsDescription);
            // The sign-up is removed only after the customer exists and any benefit is logged.
            DeleteCustomerPendingAffiliate(pending.Id);
            return customer;
        }

        /// <summary>
        /// Saves the person data of the customer (and a changed email in the user account). The
        /// campaign benefit (campaignBenefitsPoints with its description) is granted once per customer.
        /// </summary>
        public Customer ModifyCustomer(CustomerDto customerInfo, IUserManagementApplicationService userManagementSvc,
            string campaignBenefitsDescription, int? campaignBenefitsPoints)
        {
            Customer customer = GetCustomer(customerInfo.Id);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();

            if (customerInfo.Person != null)
            {
                // A null membership service skips the email sync, but the person data is still
                // saved.
                UserDto user = userManagementSvc == null ? null : userManagementSvc.GetUser(customer.UserId);
                // The user is updated only when the email differs; a DTO email equal to the stored
                // one makes no membership call.
                if (user != null && user.Email != customerInfo.Person.Email)
                {
                    user.Email = customerInfo.Person.Email;
                    userManagementSvc.ModifyUser(user);
                }
                // Overwrites every person field, the document included, with the DTO's values,
                // including nulls.
                CopyPerson(customerInfo.Person, customer.Person);
            }
            // A null FormDate keeps the stored one.
            customer.FormDate = customerInfo.FormDate ?? customer.FormDate;
            ctx.SaveChanges();

            string benefit = CodeConst.PointsEventType.CampaignBenefit.Code;
            // The once-per-customer rule is checked against the log. Any earlier entry with the
            // campaign-benefit event type, of any amount, blocks a second grant. A null or
            // non-positive campaignBenefitsPoints grants nothing.
            if (campaignBenefitsPoints > 0 && !ctx.Query<CustomerPointsLog>().Any(l => l.CustomerId == customer.Id && l.EventTypeCode == benefit))
                AddGiftPointsToCustomer(customer.Id, benefit, campaignBenefitsPoints, null, campaignBenefitsDescription);
            return customer;
        }

        /// <summary>The promotion a customer won, or null.</summary>
        public CustomerPromotion GetCustomerPromotionsById(int id)
        {
            return ctx.Query<CustomerPromotion>().FirstOrDefault(p => p.Id == id);
        }

        public Customer GetCustomer(Guid customerId)
        {
            return ctx.Query<Customer>().FirstOrDefault(c => c.Id == customerId);
        }

        public Customer GetCustomer(string uidCode, string uidSerie)
        {
            // Both document code and series must match; the first match is returned without any
            // ordering.
            return ctx.Query<Customer>().FirstOrDefault(c => c.Person != null && c.Person.UidCode == uidCode && c.Person.UidSerie == uidSerie);
        }

        /// <summary>The customer link of the card, or null when the card is not assigned.</summary>
        public CustomerCard GetCustomerCard(string cardNumber)
        {
            return ctx.Query<CustomerCard>().FirstOrDefault(c => c.Card != null && c.Card.Number == cardNumber);
        }

        /// <summary>Adds the card (new, or one not yet assigned) to the customer; it becomes the ActiveCard.</summary>
        public Customer AddCustomerCard(Guid customerId, CardDto cardInfo)
        {
            Customer customer = GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // Same card rule as AddCustomer: an existing card is refused only when it already has
            // a customer link.
            Card card = ctx.Query<Card>().FirstOrDefault(c => c.Number == cardInfo.Number);
            if (card != null && card.CustomerCard != null)
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();

            // Unlike AddCustomer, a new card here takes its branch office and ValidSince from
            // cardInfo.
            AttachCard(customer, card, cardInfo);
            ctx.SaveChanges();
            return customer;
        }

        /// <summary>Activates the card (created when new) and links it to the customer; a pending
        /// sign-up of the card is tied to the new link.</summary>
        private void AttachCard(Customer customer, Card card, CardDto cardInfo)
        {
            if (card == null)
            {
                // A new card takes ValidSince from the DTO, or else today's UTC date at midnight.
                card = new Card { Number = cardInfo.Number, BranchOfficeId = cardInfo.BranchOfficeId, ValidSince = cardInfo.ValidSince ?? DateTime.UtcNow.Date };
                ctx.Add(card);
            }
            // Stamping the activation date now makes this card the customer's ActiveCard, since
            // that property picks the latest ActivatedDate.
            card.ActivatedDate = DateTimeOffset.UtcNow;
            var customerCard = new CustomerCard { Card = card, Customer = customer };
            customer.Cards.Add(customerCard);
            // A card handed out before its holder was a customer carries a CardPendingAffiliate.
            // Pointing that record at the new link fills its CustomerCardId on save. After that,
            // CardService refuses edits and held points for that pending card.
            if (card.CardPendingAffiliate != null)
                card.CardPendingAffiliate.CustomerCard = customerCard;
            // The link is added to both the customer's collection and the context; nothing is
            // saved here, so the caller must save.
            ctx.Add(customerCard);
        }

        public int GetCardsAmount(Guid id)
        {
            // Counts every link of the customer, deactivated cards included.
            return ctx.Query<CustomerCard>().Count(c => c.CustomerId == id);
        }

        public IEnumerable<Customer> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            // Filters are applied before sorting and paging.
            return FilterCustomers(filterInfo).SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public int CountCustomer(ICollection<FilterInfo> filterInfo)
        {
            // Uses the same filters as QueryCustomer, so this count matches its pages.
            return FilterCustomers(filterInfo).Count();
        }

        /// <summary>The customers with an email that match the filters.</summary>
        public IEnumerable<Customer> GetCustomerForMailing(ICollection<FilterInfo> filterInfo)
        {
            // Customers with a null or empty email are both dropped.
            return FilterCustomers(filterInfo).Where(c => c.Person != null && c.Person.Email != null && c.Person.Email != "");
        }

        /// <summary>A page of the mailing list; without pageIndex and pageSize, the whole list.</summary>
        public CustomerMailingListDto GetCustomerForMailingResult(int? pageIndex, int? pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            // GetCustomerForMailing returns an IQueryable typed as IEnumerable, so AsQueryable
            // hands back that query and sorting and counting still build on it.
            IQueryable<Customer> query = GetCustomerForMailing(filterInfo).AsQueryable().SortBy(sortInfo);
            // The total is counted before paging, so it reports all matching customers rather than
            // the page length.
            int total = query.Count();
            // Without both pageIndex and pageSize, every row (a page size of 0).
            query = query.Page(pageIndex ?? 0, pageIndex.HasValue && pageSize.HasValue ? pageSize.Value : 0);
            // The query runs before mapping, so the adapter works on loaded entities; PageIndex
            // and PageSize echo the request, null when omitted.
            return new CustomerMailingListDto
            {
                TotalCount = total,
                PageIndex = pageIndex,
                PageSize = pageSize,
                Customers = query.ToList().Select(CustomerAdapter.AdaptToCustomerForMailingDto).ToList()
            };
        }

        private IQueryable<Customer> FilterCustomers(ICollection<FilterInfo> filterInfo)
        {
            IQueryable<Customer> query = ctx.Query<Customer>();
            // A null list means no filtering; null entries in a list are skipped.
            if (filterInfo == null)
                return query;
            foreach (FilterInfo filter in filterInfo.Where(f => f != null))
            {
                // Each filter narrows the query further, so filters combine as AND; the value is
                // held in a local for that filter's lambda.
                string value = filter.Value;
                switch (filter.Spec)
                {
                    case SpecificationKeys.UidCode:
                        // Document fields need an exact match.
                        query = query.Where(c => c.Person != null && c.Person.UidCode == value);
                        break;
                    case SpecificationKeys.UidSerie:
                        query = query.Where(c => c.Person != null && c.Person.UidSerie == value);
                        break;
                    case SpecificationKeys.FirstName:
                        // Name and email filters match substrings; a person with a null field
                        // never matches them.
                        query = query.Where(c => c.Person != null && c.Person.FirstName != null && c.Person.FirstName.Contains(value));
                        break;
                    case SpecificationKeys.LastName:
                        query = query.Where(c => c.Person != null && c.Person.LastName != null && c.Person.LastName.Contains(value));
                        break;
                    case SpecificationKeys.Email:
                        query = query.Where(c => c.Person != null && c.Person.Email != null && c.Person.Email.Contains(value));
                        break;
                    case SpecificationKeys.CardNumber:
                        // Matches a customer with any linked card of that number, including older
                        // or deactivated cards.
                        query = query.Where(c => c.Cards.Any(cc => cc.Card != null && cc.Card.Number == value));
                        break;
                    default:
                        // Other specs go to the generic FilterBy extension, applied to the
                        // Customer entity itself.
                        query = query.FilterBy(filter);
                        break;
                }
            }
            return query;
        }

        private static void CopyPerson(PersonDto source, Person person)
        {
            // Copies all seven fields unconditionally, so a null in the DTO clears the stored
            // value.
            person.UidCode = source.UidCode;
            person.UidSerie = source.UidSerie;
            person.FirstName = source.FirstName;
            person.LastName = source.LastName;
            person.Email = source.Email;
            person.GenderCode = source.GenderCode;
            person.BirthDate = source.BirthDate;
        }

        #endregion

        #region Points and movements

        /// <summary>
        /// Grants points to the customer for an event (a points log, which the balance sums). Null when the
        /// customer does not exist or no points are given; a null logDate is now.
        /// </summary>
        public CustomerPointsLog AddGiftPointsToCustomer(Guid customerId, string eventTypeCode, int? points, DateTimeOffset? logDate, string note)
        {
            Customer customer = GetCustomer(customerId);
            // Null is the only amount refused; zero or negative amounts are logged, and a negative
            // one lowers the balance.
            if (customer == null || !points.HasValue)
                return null;
            var log = new CustomerPointsLog
            {
                Customer = customer,
                Points = points.Value,
                LogDate = logDate ?? DateTimeOffset.UtcNow,
                EventTypeCode = eventTypeCode,
                Note = note
            };
            // Saves at once, so callers in longer flows such as AffiliatePendingCustomer also get
            // their earlier pending changes written here.
            ctx.Add(log);
            ctx.SaveChanges();
            return log;
        }

        public IEnumerable<CustomerPointsLog> GetCustomerPoingLog(Guid customerId)
        {
            // The running balance in GetCustomerMovementsWithBalanceByDate depends on this
            // oldest-first order.
            return ctx.Query<CustomerPointsLog>().Where(l => l.CustomerId == customerId).OrderBy(l => l.LogDate);
        }

        /// <summary>The last cant movements, newest first.</summary>
        public CustomerMovementsDto GetCustomerMovements(Guid customerId, int cant)
        {
            Customer customer = GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            List<CustomerMovementDto> movements = Movements(customerId);
            // An empty history is an error here, whereas the date and code variants return an
            // empty list.
            if (movements.Count == 0)
                throw BusinessRulesCode.MovementsNotExists.NewBusinessException();
            // Keeps at most cant entries, newest first, and cant 0 gives an empty list. Points
            // still holds the full balance, not the sum of the entries kept.
            return ToMovements(customer, movements.OrderByDescending(m => m.Date).Take(cant));
        }

        /// <summary>The movements from fromDate to toDate (both included).</summary>
        public CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            Customer customer = GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // Both bounds are inclusive. The DateTime arguments are converted implicitly to
            // DateTimeOffset for the comparison, so a Local or Unspecified value is read in the
            // server's local offset. A toDate at midnight ends the range at that instant.
            return ToMovements(customer, Movements(customerId).Where(m => m.Date >= fromDate && m.Date <= toDate));
        }

        /// <summary>
        /// The movements from fromDate to toDate, each with the balance after it; the initial
        /// balance sums every movement before fromDate.
        /// </summary>
        public CustomerPointsBalanceDto GetCustomerMovementsWithBalanceByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            if (GetCustomer(customerId) == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            List<CustomerMovementDto> movements = Movements(customerId);
            // The starting balance sums every movement strictly before fromDate; for example, +100
            // and -40 before the range give 60.
            int balance = movements.Where(m => m.Date < fromDate).Sum(m => m.Points);
            var result = new CustomerPointsBalanceDto { CustomerId = customerId, FromDate = fromDate, ToDate = toDate, InitialBalance = balance };
            result.Movements = movements.Where(m => m.Date >= fromDate && m.Date <= toDate).ToList();
            // Walks the range oldest first and writes the running balance into each movement.
            // Starting from 60, +25 then -10 give balances 85 and 75, and 75 becomes FinalBalance.
            foreach (CustomerMovementDto movement in result.Movements)
            {
                balance += movement.Points;
                movement.Balance = balance;
            }
            // Movements after toDate are left out, so FinalBalance can differ from
            // Customer.Points.
            result.FinalBalance = balance;
            return result;
        }

        /// <summary>The movements of one operation (operationType "Sale" or "Exchange" with its id, or an event type with the log id).</summary>
        public CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType)
        {
            Customer customer = GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // operationId is matched as text: the sale or exchange id, or the log id for movements
            // tied to neither. For example, type Sale with id "42" returns both the grant and the
            // reversal of sale 42.
            return ToMovements(customer, Movements(customerId).Where(m => m.OperationType == operationType && m.OperationId == operationId));
        }

        /// <summary>The movements of a document that is not a customer yet: sales on its pending cards and points held for them.</summary>
        public CustomerMovementsDto GetPendingCustomerMovements(string uidCode, string uidSerie, int? optionalCant)
        {
            // All pending movements are loaded so the balance covers them all, even when
            // optionalCant trims the list.
            List<CustomerMovementDto> all = PendingMovements(uidCode, uidSerie);
            IEnumerable<CustomerMovementDto> movements = all.OrderByDescending(m => m.Date);
            // A null optionalCant returns every movement; the order is newest first either way.
            if (optionalCant.HasValue)
                movements = movements.Take(optionalCant.Value);
            return ToPendingMovements(uidCode, uidSerie, all, movements);
        }

        /// <summary>Pending movements between the dates; a null bound is open.</summary>
        public CustomerMovementsDto GetPendingCustomerMovementsByDate(string uidCode, string uidSerie, DateTimeOffset? fromDate, DateTimeOffset? toDate)
        {
            List<CustomerMovementDto> all = PendingMovements(uidCode, uidSerie);
            // Unlike the customer variant, these bounds are DateTimeOffset, and the result keeps
            // the oldest-first order of the full list.
            return ToPendingMovements(uidCode, uidSerie, all, all
                .Where(m => (!fromDate.HasValue || m.Date >= fromDate.Value) && (!toDate.HasValue || m.Date <= toDate.Value)));
        }

        public CustomerMovementsDto GetPendingCustomerMovementsByCode(string uidCode, string uidSerie, string operationId, string operationType)
        {
            List<CustomerMovementDto> all = PendingMovements(uidCode, uidSerie);
            // Held points carry no OperationType or OperationId, so they match only when both
            // arguments are null.
            return ToPendingMovements(uidCode, uidSerie, all, all
                .Where(m => m.OperationType == operationType && m.OperationId == operationId));
        }

        /// <summary>The first valid sale on a pending card of the document, or null.</summary>
        public CustomerFirstPendingSaleDto GetFirstSale(string uidCode, string uidSerie)
        {
            // Uses the same valid-sale filter as the pending movements, and the earliest sale date
            // wins.
            SalePendingAffiliate first = PendingSales(uidCode, uidSerie).OrderBy(s => s.Sale.SaleDate).FirstOrDefault();
            if (first == null)
                return null;
            // SaleId is the id of the pending-sale record, the same id the pending movements use.
            return new CustomerFirstPendingSaleDto
            {
                SaleId = first.Id,
                SaleDate = first.Sale.SaleDate,
                BranchOfficeId = first.Sale.BranchOfficeId,
                CardNumber = first.CardPendingAffiliate.Card.Number,
                Points = first.Points
            };
        }

        /// <summary>Every movement of the customer, oldest first, named after its sale or exchange.</summary>
        private List<CustomerMovementDto> Movements(Guid customerId)
        {
            // Maps each points-log id to the operation that wrote it: the sale or exchange type,
            // paired with that operation's id.
            var operations = new Dictionary<int, KeyValuePair<string, int>>();
            // Sales are read before exchanges, so a log id present in both would end up mapped to
            // the exchange.
            foreach (Sale sale in ctx.Query<Sale>().Where(s => s.CustomerId == customerId))
                Operation(operations, CodeConst.MovementOperationType.Sale.Code, sale.Id, sale.PointsLogId, sale.InvalidatedPointsLogId);
            foreach (Exchange exchange in ctx.Query<Exchange>().Where(e => e.CustomerId == customerId))
                Operation(operations, CodeConst.MovementOperationType.Exchange.Code, exchange.Id, exchange.PointsLogId, exchange.InvalidatedPointsLogId);

            // Log entries without an operation keep their event type as OperationType and their
            // own id as OperationId. For example, log 7 from sale 42 yields (Sale, "42"), and a
            // gift log 9 yields (its event code, "9").
            return GetCustomerPoingLog(customerId).ToList().Select(l => new CustomerMovementDto
            {
                Id = l.Id,
                Date = l.LogDate,
                Points = l.Points,
                EventTypeCode = l.EventTypeCode,
                Note = l.Note,
                OperationType = operations.ContainsKey(l.Id) ? operations[l.Id].Key : l.EventTypeCode,
                OperationId = (operations.ContainsKey(l.Id) ? operations[l.Id].Value : l.Id).ToString()
            }).ToList();
        }

        private static void Operation(IDictionary<int, KeyValuePair<string, int>> operations, string type, int id, int? logId, int? invalidatedLogId)
        {
            // The log that granted the points and the log that reversed them both point back to
            // one operation, so an invalidated sale shows as two movements with the same
            // OperationId.
            if (logId.HasValue)
                operations[logId.Value] = new KeyValuePair<string, int>(type, id);
            if (invalidatedLogId.HasValue)
                operations[invalidatedLogId.Value] = new KeyValuePair<string, int>(type, id);
        }

        private IQueryable<SalePendingAffiliate> PendingSales(string uidCode, string uidSerie)
        {
            // Invalidated pending sales are excluded, as are rows without a sale or pending card.
            // The document is matched on the pending card, so sales on any of its pending cards
            // count.
            return ctx.Query<SalePendingAffiliate>().Where(s => s.InvalidatedDate == null && s.Sale != null && s.CardPendingAffiliate != null
                && s.CardPendingAffiliate.CustomerUidCode == uidCode && s.CardPendingAffiliate.CustomerUidSerie == uidSerie);
        }

        private List<CustomerMovementDto> PendingMovements(string uidCode, string uidSerie)
        {
            // Sale movements use the pending-sale id as both Id and OperationId.
            var sales = PendingSales(uidCode, uidSerie).ToList().Select(s => new CustomerMovementDto
            {
                Id = s.Id,
                Date = s.Sale.SaleDate,
                Points = s.Points,
                OperationType = CodeConst.MovementOperationType.Sale.Code,
                OperationId = s.Id.ToString()
            });
            // Held points that were invalidated are skipped; the rest carry only date, points and
            // description.
            var held = ctx.Query<CardPendingAffiliatePoints>().Where(p => p.InvalidatedDate == null && p.CardPendingAffiliate != null
                && p.CardPendingAffiliate.CustomerUidCode == uidCode && p.CardPendingAffiliate.CustomerUidSerie == uidSerie).ToList()
                .Select(p => new CustomerMovementDto { Id = p.Id, Date = p.LogDate, Points = p.Points, Note = p.Description });
            // Sales and held points are merged and sorted oldest first by date.
            return sales.Concat(held).OrderBy(m => m.Date).ToList();
        }

        private static CustomerMovementsDto ToMovements(Customer customer, IEnumerable<CustomerMovementDto> movements)
        {
            // Points is the customer's full balance, not the sum of the listed movements.
            return new CustomerMovementsDto
            {
                CustomerId = customer.Id,
                UidCode = customer.Person.UidCode,
                UidSerie = customer.Person.UidSerie,
                Points = customer.Points,
                Movements = movements.ToList()
            };
        }

        /// <summary>The movements listed, with the balance of all the document's pending movements.</summary>
        private static CustomerMovementsDto ToPendingMovements(string uidCode, string uidSerie, List<CustomerMovementDto> all, IEnumerable<CustomerMovementDto> movements)
        {
            // CustomerId stays unset. For example, a sale of 30 and held points of 20 give Points
            // 50, however few movements are listed.
            return new CustomerMovementsDto
            {
                UidCode = uidCode,
                UidSerie = uidSerie,
                Points = all.Sum(m => m.Points),
                Movements = movements.ToList()
            };
        }

        #endregion

        #region Pending sign-ups

        /// <summary>
        /// Records the data of a sign-up. Refused for a customer, and while an earlier sign-up of
        /// the document is in force (ActivatedDate plus vigency days); an expired one is replaced.
        /// </summary>
        public CustomerPendingAffiliate AddCustomerPendingAffiliate(CustomerPendingAffiliateDto info, int vigency)
        {
            // A customer with the document blocks a sign-up outright.
            if (GetCustomer(info.UidCode, info.UidSerie) != null)
                throw BusinessRulesCode.CustomerExists.NewBusinessException();
            CustomerPendingAffiliate existing = GetCustomerPendingAffiliateByUid(info.UidCode, info.UidSerie);
            // Only the newest sign-up is checked. With vigency 30, one activated 10 days ago
            // refuses the new data, while one activated 31 days ago is removed and replaced.
            if (existing != null && InVigency(existing, vigency))
                throw BusinessRulesCode.PendingCustomerExistsAndDataInVigency.NewBusinessException();
            // The removal and the insert are written by the same SaveChanges below.
            if (existing != null)
                ctx.Remove(existing);

            // A new sign-up starts its vigency now, and its Id comes from the entity's
            // initializer.
            var pending = new CustomerPendingAffiliate { ActivatedDate = DateTimeOffset.UtcNow };
            CopyPending(info, pending);
            ctx.Add(pending);
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>Updates the data of a sign-up in force, its document included.</summary>
        public CustomerPendingAffiliate ModifyCustomerPengindAffiliate(CustomerPendingAffiliateDto info, int vigency)
        {
            // Looked up by Id rather than by document, so the document itself can be changed here.
            CustomerPendingAffiliate pending = ctx.Query<CustomerPendingAffiliate>().FirstOrDefault(p => p.Id == info.Id);
            if (pending == null)
                throw BusinessRulesCode.PendingCustomerNotExists.NewBusinessException();
            // An expired sign-up cannot be edited, and ActivatedDate is not reset, so edits do not
            // extend vigency.
            if (!InVigency(pending, vigency))
                throw BusinessRulesCode.PendingCustomerDataExpired.NewBusinessException();
            CopyPending(info, pending);
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>The sign-up of the document if it is in force, else null.</summary>
        public CustomerPendingAffiliate VerifyCustomerPendingAffiliate(string uidCode, string uidSerie, int vigency)
        {
            CustomerPendingAffiliate pending = GetCustomerPendingAffiliateByUid(uidCode, uidSerie);
            // Expired data gives null rather than an error.
            return pending != null && InVigency(pending, vigency) ? pending : null;
        }

        /// <summary>The newest sign-up of the document, or null.</summary>
        public CustomerPendingAffiliate GetCustomerPendingAffiliateByUid(string uidCode, string uidSerie)
        {
            return ctx.Query<CustomerPendingAffiliate>().Where(p => p.UidCode == uidCode && p.UidSerie == uidSerie)
                .OrderByDescending(p => p.ActivatedDate).FirstOrDefault();
        }

        public bool DeleteCustomerPendingAffiliate(Guid customerPendingAffiliateId)
        {
            CustomerPendingAffiliate pending = ctx.Query<CustomerPendingAffiliate>().FirstOrDefault(p => p.Id == customerPendingAffiliateId);
            if (pending == null)
                return false;
            // Removes only the sign-up record; cards and customers are untouched.
            ctx.Remove(pending);
            ctx.SaveChanges();
            return true;
        }

        private static bool InVigency(CustomerPendingAffiliate pending, int vigency)
        {
            // A sign-up is in force up to and including ActivatedDate plus vigency days. With
            // vigency 2, one activated at 10:00 UTC on day 1 is in force until 10:00 on day 3.
            // With 0 it lapses at once, and with a negative value it is always expired.
            return pending.ActivatedDate.AddDays(vigency) >= DateTimeOffset.UtcNow;
        }

        private static void CopyPending(CustomerPendingAffiliateDto source, CustomerPendingAffiliate pending)
        {
            // Copies the document, names, email, gender, birth date and branch office; Id and
            // ActivatedDate are untouched.
            pending.UidCode = source.UidCode;
            pending.UidSerie = source.UidSerie;
            pending.FirstName = source.FirstName;
            pending.LastName = source.LastName;
            pending.Email = source.Email;
            pending.GenderCode = source.GenderCode;
            pending.BirthDate = source.BirthDate;
            pending.BranchOfficeId = source.BranchOfficeId;
        }

        #endregion

        #region Out of range and notifications

        public CustomerOutOfRange AddCustomerOutOfRange(CustomerOutOfRangeDto info)
        {
            // There are no checks, so each call adds a new record, even for a document already
            // recorded.
            var outOfRange = new CustomerOutOfRange
            {
                UidCode = info.UidCode,
                UidSerie = info.UidSerie,
                FirstName = info.FirstName,
                LastName = info.LastName,
                Email = info.Email,
                BranchOfficeId = info.BranchOfficeId,
                Note = info.Note,
                RegisterDate = DateTimeOffset.UtcNow
            };
            ctx.Add(outOfRange);
            ctx.SaveChanges();
            return outOfRange;
        }

        public CustomerNotification AddCustomerNotification(CustomerNotificationDto info)
        {
            Customer customer = GetCustomer(info.CustomerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // The notification keeps the Id from the DTO, replacing the Guid from the entity's
            // initializer, and its date is stored as given rather than set to now.
            var notification = new CustomerNotification
            {
                Id = info.Id,
                Customer = customer,
                Data = info.Data,
                NotificationDate = info.NotificationDate,
                NotificationTypeCode = info.NotificationTypeCode
            };
            ctx.Add(notification);
            ctx.SaveChanges();
            return notification;
        }

        #endregion

        #region Unsubscriptions

        /// <summary>Records the opt-out request of the customer (by CustomerId, else by document).</summary>
        public CustomerUnsubscription AddCustomerUnsubscription(CustomerUnsubscriptionDto info)
        {
            // An empty CustomerId switches the lookup to the document in the DTO.
            Customer customer = info.CustomerId != Guid.Empty ? GetCustomer(info.CustomerId) : GetCustomer(info.UidCode, info.UidSerie);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // The document is copied from the customer's person, not the DTO, so later document
            // lookups see the customer's values at request time.
            var unsubscription = new CustomerUnsubscription
            {
                Customer = customer,
                UidCode = customer.Person.UidCode,
                UidSerie = customer.Person.UidSerie,
                Reason = info.Reason,
                RequestDate = DateTimeOffset.UtcNow
            };
            ctx.Add(unsubscription);
            ctx.SaveChanges();
            return unsubscription;
        }

        /// <summary>Cancels a request that is not processed and still within vigency days of its date.</summary>
        public CustomerUnsubscription CancelCustomerUnsubscription(CustomerUnsubscriptionDto info, int vigency)
        {
            CustomerUnsubscription unsubscription = GetCustomerUnsubscription(info.Id);
            if (unsubscription == null)
                throw BusinessRulesCode.UnsubscriptionNotExists.NewBusinessException();
            // Refused when processed, already canceled, or older than vigency days; with vigency
            // 7, a request from 8 days ago cannot be canceled.
            if (unsubscription.ProcessedDate.HasValue || unsubscription.CanceledDate.HasValue
                || unsubscription.RequestDate.AddDays(vigency) < DateTimeOffset.UtcNow)
                throw BusinessRulesCode.UnsubscriptionNotInVigency.NewBusinessException();
            unsubscription.CanceledDate = DateTimeOffset.UtcNow;
            ctx.SaveChanges();
            return unsubscription;
        }

        public CustomerUnsubscription GetLastCustomerUnsubscriptionUnprocessedByCustomerId(Guid customerId)
        {
            // Only requests neither processed nor canceled count, and the newest by request date
            // wins.
            return ctx.Query<CustomerUnsubscription>().Where(u => u.CustomerId == customerId && u.ProcessedDate == null && u.CanceledDate == null)
                .OrderByDescending(u => u.RequestDate).FirstOrDefault();
        }

        public CustomerUnsubscription GetCustomerUnsubscription(int customerUnsubscriptionId)
        {
            return ctx.Query<CustomerUnsubscription>().FirstOrDefault(u => u.Id == customerUnsubscriptionId);
        }

        /// <summary>The newest request of the document, or null.</summary>
        public CustomerUnsubscription GetCustomerUnsubscription(string uidCode, string uidSerie)
        {
            // Matches on the document copied at request time, across processed and canceled
            // requests too.
            return ctx.Query<CustomerUnsubscription>().Where(u => u.UidCode == uidCode && u.UidSerie == uidSerie)
                .OrderByDescending(u => u.RequestDate).FirstOrDefault();
        }

        public IEnumerable<CustomerUnsubscription> QueryCustomerUnsubscription(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            return ctx.Query<CustomerUnsubscription>().FilterBy(filterInfo).SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        #endregion

        #region Account recovery

        /// <summary>A recovery request for the customer that holds the card; null when the card is not a customer's.</summary>
        public CustomerAccountRecovery AddCustomerAccountRecovery(CustomerAccountRecoveryDto info, string cardNumber)
        {
            // Only a card linked to a customer can start a request. The customer comes from that
            // link, while the document and email are stored as given.
            CustomerCard customerCard = GetCustomerCard(cardNumber);
            if (customerCard == null)
                return null;
            // Each request starts Pending and unblocked, and Resolve can move it once to Accepted
            // or Discarded.
            var recovery = new CustomerAccountRecovery
            {
                Customer = customerCard.Customer,
                CardNumber = cardNumber,
                UidCode = info.UidCode,
                UidSerie = info.UidSerie,
                Email = info.Email,
                Note = info.Note,
                StateCode = CodeConst.AccountRecoveryState.Pending.Code,
                RequestDate = DateTimeOffset.UtcNow
            };
            ctx.Add(recovery);
            ctx.SaveChanges();
            return recovery;
        }

        public CustomerAccountRecovery GetCustomerAccountRecovery(int id)
        {
            return ctx.Query<CustomerAccountRecovery>().FirstOrDefault(r => r.Id == id);
        }

        public IEnumerable<CustomerAccountRecovery> QueryCustomerAccountRecovery(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            return ctx.Query<CustomerAccountRecovery>().FilterBy(filterInfo).SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public int CountCustomerAccountRecovery(ICollection<FilterInfo> filterInfo)
        {
            // Counts with the same filters as the query, before any paging.
            return ctx.Query<CustomerAccountRecovery>().FilterBy(filterInfo).Count();
        }

        public CustomerAccountRecovery AcceptCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto info)
        {
            return Resolve(info, CodeConst.AccountRecoveryState.Accepted.Code);
        }

        public CustomerAccountRecovery DiscardCustomerAccountRecoveryRequest(CustomerAccountRecoveryDto info)
        {
            return Resolve(info, CodeConst.AccountRecoveryState.Discarded.Code);
        }

        /// <summary>Only a pending request that is not blocked can be accepted or discarded.</summary>
        private CustomerAccountRecovery Resolve(CustomerAccountRecoveryDto info, string stateCode)
        {
            CustomerAccountRecovery recovery = GetCustomerAccountRecovery(info.Id);
            if (recovery == null)
                throw BusinessRulesCode.AccountRecoveryNotExists.NewBusinessException();
            // Blocked is checked before the state, so a blocked request that is no longer pending
            // reports the block.
            if (recovery.Blocked)
                throw BusinessRulesCode.AccountRecoveryBlocked.NewBusinessException();
            if (recovery.StateCode != CodeConst.AccountRecoveryState.Pending.Code)
                throw BusinessRulesCode.AccountRecoveryNotPending.NewBusinessException();
            recovery.StateCode = stateCode;
            recovery.ResolvedDate = DateTimeOffset.UtcNow;
            // A null note keeps the stored note.
            recovery.Note = info.Note ?? recovery.Note;
            ctx.SaveChanges();
            return recovery;
        }

        public bool BlockCustomerAccountRecoveryRequest(int id)
        {
            return SetBlocked(id, true);
        }

        public bool UnblockCustomerAccountRecoveryRequest(int id)
        {
            return SetBlocked(id, false);
        }

        private bool SetBlocked(int id, bool blocked)
        {
            CustomerAccountRecovery recovery = GetCustomerAccountRecovery(id);
            if (recovery == null)
                return false;
            // Blocking works in any state and leaves StateCode and ResolvedDate unchanged.
            recovery.Blocked = blocked;
            ctx.SaveChanges();
            return true;
        }

        #endregion

        #region Recovery codes

        /// <summary>Generates a six-digit code for the card of the customer with the document and stores it encoded.</summary>
        public CustomerRecoveryCode NewRecoveryCode(string cardNumber, string uidCode, string uidSerie, Guid? branchOfficeId, string userCode, string userName)
        {
            // Two checks apply: the document must belong to a customer, and the card must be
            // linked to that same document.
            if (GetCustomer(uidCode, uidSerie) == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            CustomerCard customerCard = GetCustomerCard(cardNumber);
            if (customerCard == null || customerCard.Customer.Person.UidCode != uidCode || customerCard.Customer.Person.UidSerie != uidSerie)
                throw BusinessRulesCode.NotCustomerForUid.NewBusinessException();

            // The code is a uniformly random number below 1,000,000 from the cryptographic
            // generator, padded to six digits (4821 becomes 004821), then encoded. Earlier codes
            // are kept, and the lookups below choose among them.
            var recoveryCode = new CustomerRecoveryCode
            {
                CardNumber = cardNumber,
                UidCode = uidCode,
                UidSerie = uidSerie,
                RecoveryCode = Crypto.Encode(RandomNumberGenerator.GetInt32(1000000).ToString("D6"), 0),
                GeneratedDate = DateTimeOffset.UtcNow,
                BranchOfficeId = branchOfficeId,
                UserCode = userCode,
                UserName = userName
            };
            ctx.Add(recoveryCode);
            ctx.SaveChanges();
            return recoveryCode;
        }

        /// <summary>The newest code of the card and document, null when there is none; refused when it is not recoveryCode.</summary>
        public CustomerRecoveryCode GetRecoveryCode(string cardNumber, string uidCode, string uidSerie, string recoveryCode)
        {
            // Only the newest code is compared, so an older code of the same card and document
            // throws even though it is stored.
            CustomerRecoveryCode last = RecoveryCodes(cardNumber, uidCode, uidSerie).OrderByDescending(r => r.GeneratedDate).FirstOrDefault();
            // When no code exists at all, null is returned instead of an error.
            if (last != null && Crypto.Decode(last.RecoveryCode, 0) != recoveryCode)
                throw BusinessRulesCode.InvalidRecoveryCode.NewBusinessException();
            return last;
        }

        /// <summary>The code of the card and document that decodes to recoveryCode, or null.</summary>
        public CustomerRecoveryCode GetRecoveryCodeExists(string cardNumber, string uidCode, string uidSerie, string recoveryCode)
        {
            // Unlike GetRecoveryCode, any stored code may match and no error is raised; the rows
            // are loaded first because decoding runs in memory.
            return RecoveryCodes(cardNumber, uidCode, uidSerie).ToList().FirstOrDefault(r => Crypto.Decode(r.RecoveryCode, 0) == recoveryCode);
        }

        private IQueryable<CustomerRecoveryCode> RecoveryCodes(string cardNumber, string uidCode, string uidSerie)
        {
            // The card number and both document fields must all match.
            return ctx.Query<CustomerRecoveryCode>().Where(r => r.CardNumber == cardNumber && r.UidCode == uidCode && r.UidSerie == uidSerie);
        }

        #endregion
    }
}
