/*
 * Manages loyalty customers over an IDataContext: registering them with a first card and a
 * membership user account, editing their person data, attaching further cards, filtered and paged
 * lookups, and reporting their points movements. AddCustomer, ModifyCustomer and AddCustomerCard
 * each load or build entities, change them, and end with a single SaveChanges call. Card
 * assignment always goes through GetFreeCard and then AttachCard: the first refuses a card that is
 * already assigned, and the second creates a card for an unknown number. Movements are read from
 * CustomerPointsLog rows and labelled with the sale or exchange whose log ids point at them, and
 * the balance is the sum of all of the customer's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.CustomerContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>Customers, their cards and the movements of their points.</summary>
    public class CustomerService
    {
        /// <summary>Filter specs of customer queries that name person or card data; other specs name a customer property.</summary>
        public static class SpecificationKeys
        {
            public const string UidCode = "UidCode";
            public const string UidSerie = "UidSerie";
            public const string FirstName = "FirstName";
            public const string LastName = "LastName";
            public const string Email = "Email";
            /// <summary>
            /// Matched exactly against card numbers. FilterCustomer resolves it through
            /// CustomerCard rows instead of a customer property.
            /// </summary>
            public const string CardNumber = "CardNumber";
        }

        /// <summary>
        /// Used by every query and write here. The PersonService in AddCustomer is built over this
        /// same context.
        /// </summary>
        private readonly IDataContext _context;

        public CustomerService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Registers the person of the document (once) as a customer with the card CardNumber (new, or one
        /// not yet assigned) and a user account in the membership service.
        /// </summary>
        public Customer AddCustomer(CustomerAddDto customerInfo, IUserManagementApplicationService userManagementSvc)
        {
            // The checks run before anything is written. A duplicate document throws
            // CustomerExists, and an assigned card throws CardAlreadyAssigned from GetFreeCard,
            // both before the membership user is created.
            PersonDto personInfo = customerInfo.Person;
            if (GetCustomer(personInfo.UidCode, personInfo.UidSerie) != null)
                throw BusinessRulesCode.CustomerExists.NewBusinessException();
            Card card = GetFreeCard(customerInfo.CardNumber);

            // UserName defaults to the document code and series joined together, so code 12345678
            // with series A gives 12345678A.
            UserDto user = userManagementSvc.AddUser(new UserDto
            {
                UserName = customerInfo.UserName ?? personInfo.UidCode + personInfo.UidSerie,
                Password = customerInfo.Password,
                Email = personInfo.Email,
                IsActive = true
            });
            // An existing Person with this document is reused and updated; otherwise a new one
            // gets a fresh id. The customer takes the same id below, because a customer shares its
            // person's key.
            Person person = new PersonService(_context).GetPerson(personInfo.UidCode, personInfo.UidSerie) ?? new Person { Id = Guid.NewGuid() };
            // The document is set here because CopyPerson leaves it out, which is what lets
            // ModifyCustomer keep the document unchanged.
            person.UidCode = personInfo.UidCode;
            person.UidSerie = personInfo.UidSerie;
            CopyPerson(personInfo, person);

            var customer = new Customer
            {
                Id = person.Id,
                Person = person,
                UserId = user.Id,
                RegisterById = customerInfo.RegisterById,
                EnrolledId = customerInfo.EnrolledId,
                CreatedDate = DateTimeOffset.UtcNow,
                FormDate = customerInfo.FormDate,
                Cards = new List<CustomerCard>(),
                PointsLog = new List<CustomerPointsLog>()
            };
            // The card number is passed as well, because GetFreeCard returns null for a number not
            // on file and AttachCard then creates the card.
            AttachCard(customer, card, customerInfo.CardNumber);
            // One save covers the customer together with the card rows that AttachCard added to
            // the context.
            _context.Add(customer);
            _context.SaveChanges();
            return customer;
        }

        /// <summary>
        /// Saves the person data (the document stays), the form date and whether the signed form was checked
        /// and filed; a changed email goes to the user account too.
        /// </summary>
        public Customer ModifyCustomer(CustomerDto customerInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Throws CustomerNotExists for an unknown id.
            Customer customer = GetExistingCustomer(customerInfo.Id);
            // A null Person leaves both the person data and the user email untouched, and only the
            // form fields below change.
            if (customerInfo.Person != null)
            {
                UserDto user = userManagementSvc.GetUser(customer.UserId);
                // ModifyUser is called only when the membership user exists and its email differs,
                // so an unchanged email costs no call.
                if (user != null && user.Email != customerInfo.Person.Email)
                {
                    user.Email = customerInfo.Person.Email;
                    userManagementSvc.ModifyUser(user);
                }
                CopyPerson(customerInfo.Person, customer.Person);
            }
            customer.FormDate = customerInfo.FormDate;
            // ArchivedForm keeps its first timestamp while VisedAndFiled stays true, so saving
            // again does not move the date. Clearing the flag resets it to null.
            if (!customerInfo.VisedAndFiled)
                customer.ArchivedForm = null;
            else if (customer.ArchivedForm == null)
                customer.ArchivedForm = DateTimeOffset.UtcNow;
            _context.SaveChanges();
            return customer;
        }

        /// <summary>
        /// Copies everything except the document (UidCode, UidSerie), which only AddCustomer sets.
        /// </summary>
        private static void CopyPerson(PersonDto source, Person person)
        {
            person.FirstName = source.FirstName;
            person.LastName = source.LastName;
            person.GenderCode = source.GenderCode;
            person.BirthDate = source.BirthDate;
            person.Email = source.Email;
        }

        public Customer GetCustomer(Guid customerId)
        {
            return _context.Query<Customer>().FirstOrDefault(c => c.Id == customerId);
        }

        /// <summary>
        /// Both document parts must match exactly. AddCustomer uses this to refuse a second
        /// customer for the same document.
        /// </summary>
        public Customer GetCustomer(string uidCode, string uidSerie)
        {
            return _context.Query<Customer>().FirstOrDefault(c => c.Person.UidCode == uidCode && c.Person.UidSerie == uidSerie);
        }

        /// <summary>
        /// Every operation on an existing customer goes through here, so an unknown id throws
        /// CustomerNotExists instead of returning null.
        /// </summary>
        private Customer GetExistingCustomer(Guid customerId)
        {
            Customer customer = GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            return customer;
        }

        /// <summary>The staff member who enrolled the customer, or null when none is recorded.</summary>
        public StaffEnrolledDto GetEnrolledStaff(Guid customerId)
        {
            Customer customer = GetExistingCustomer(customerId);
            if (customer.Enrolled == null)
                return null;
            // The enrolling staff member's document and names come from that staff member's own
            // Person.
            Person person = customer.Enrolled.Person;
            return new StaffEnrolledDto
            {
                Id = customer.Enrolled.Id,
                UidCode = person.UidCode,
                UidSerie = person.UidSerie,
                FirstName = person.FirstName,
                LastName = person.LastName
            };
        }

        /// <summary>Gives the customer the card (new, or one not yet assigned), activated now.</summary>
        public Customer AddCustomerCard(Guid customerId, CardDto newCustomerCardInfo)
        {
            Customer customer = GetExistingCustomer(customerId);
            // The number is passed along so that AttachCard can create the card when GetFreeCard
            // returns null for an unknown number.
            AttachCard(customer, GetFreeCard(newCustomerCardInfo.Number), newCustomerCardInfo.Number);
            _context.SaveChanges();
            return customer;
        }

        /// <summary>The card of the number, null when it is new; a card assigned to a customer is refused.</summary>
        private Card GetFreeCard(string cardNumber)
        {
            // A card counts as free when the number is unknown (null) or the card has no
            // CustomerCard. A card with a CustomerCard throws whatever its DeactivatedDate is.
            Card card = _context.Query<Card>().FirstOrDefault(c => c.Number == cardNumber);
            if (card != null && card.CustomerCard != null)
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();
            return card;
        }

        /// <summary>
        /// Creates the card when it is null, then activates it by setting ActivatedDate to now and
        /// clearing DeactivatedDate. It links both sides: the CustomerCard takes the card's id, so
        /// the card and its assignment share a key, and it is added to the customer's Cards and to
        /// the context. The caller saves.
        /// </summary>
        private void AttachCard(Customer customer, Card card, string cardNumber)
        {
            if (card == null)
            {
                card = new Card { Id = Guid.NewGuid(), Number = cardNumber };
                _context.Add(card);
            }
            card.ActivatedDate = DateTimeOffset.UtcNow;
            card.DeactivatedDate = null;
            var customerCard = new CustomerCard { Id = card.Id, Card = card, Customer = customer };
            card.CustomerCard = customerCard;
            customer.Cards.Add(customerCard);
            _context.Add(customerCard);
        }

        public IEnumerable<Customer> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            var query = FilterCustomer(filterInfo);
            // Without sort info, customers come oldest first by CreatedDate, so Page always works
            // on a defined order.
            query = sortInfo != null && sortInfo.Any() ? query.SortBy(sortInfo) : query.OrderBy(c => c.CreatedDate);
            return query.Page(pageIndex, pageSize).ToList();
        }

        /// <summary>The customers with an email that match the filters.</summary>
        public IEnumerable<Customer> GetCustomerForMailing(ICollection<FilterInfo> filterInfo)
        {
            // Both null and empty emails are dropped.
            return FilterCustomer(filterInfo).Where(c => c.Person.Email != null && c.Person.Email != "");
        }

        public int CountCustomer(ICollection<FilterInfo> filterInfo)
        {
            return FilterCustomer(filterInfo).Count();
        }

        /// <summary>
        /// Each non-null filter narrows the query, so filters combine with AND, and a null list
        /// applies no filter at all. Document filters match exactly, name and email filters match
        /// substrings of non-null values, and any other spec goes to FilterBy.
        /// </summary>
        private IQueryable<Customer> FilterCustomer(ICollection<FilterInfo> filterInfo)
        {
            IQueryable<Customer> query = _context.Query<Customer>();
            foreach (FilterInfo filter in (filterInfo ?? new List<FilterInfo>()).Where(f => f != null))
            {
                // Declared inside the loop, so each Where lambda below keeps the value of its own
                // filter.
                string value = filter.Value;
                switch (filter.Spec)
                {
                    case SpecificationKeys.UidCode:
                        query = query.Where(c => c.Person.UidCode == value);
                        break;
                    case SpecificationKeys.UidSerie:
                        query = query.Where(c => c.Person.UidSerie == value);
                        break;
                    case SpecificationKeys.FirstName:
                        query = query.Where(c => c.Person.FirstName != null && c.Person.FirstName.Contains(value));
                        break;
                    case SpecificationKeys.LastName:
                        query = query.Where(c => c.Person.LastName != null && c.Person.LastName.Contains(value));
                        break;
                    case SpecificationKeys.Email:
                        query = query.Where(c => c.Person.Email != null && c.Person.Email.Contains(value));
                        break;
                    case SpecificationKeys.CardNumber:
                        // Card numbers are resolved by a separate query that runs at once through
                        // ToList, and the customer query then tests membership in that id list.
                        // Two CardNumber filters keep only the customers holding both cards.
                        var customerIds = _context.Query<CustomerCard>().Where(cc => cc.Card.Number == value).Select(cc => cc.CustomerId).ToList();
                        query = query.Where(c => customerIds.Contains(c.Id));
                        break;
                    default:
                        // Any spec not listed above goes to FilterBy as a Customer property.
                        query = query.FilterBy(filter);
                        break;
                }
            }
            return query;
        }

        #region Movements

        public CustomerMovementsDto GetCustomerMovements(Guid customerId)
        {
            return ToMovements(customerId, m => true);
        }

        /// <summary>The movements from the day fromDate to the day toDate, both included.</summary>
        public CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            // Compares calendar dates only. With fromDate equal to toDate, every movement of that
            // one day is kept, whatever its time of day.
            return ToMovements(customerId, m => m.Date.Date >= fromDate.Date && m.Date.Date <= toDate.Date);
        }

        /// <summary>The movements of one operation: operationType names a sale or an exchange (CodeConst.MovementOperationType), operationId its id.</summary>
        public CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType)
        {
            // OperationId is compared as text because Movements turns sale and exchange ids into
            // strings.
            return ToMovements(customerId, m => m.OperationType == operationType && m.OperationId == operationId);
        }

        /// <summary>Every points log of the customer, oldest first, named after the sale or exchange that wrote it (or its invalidation).</summary>
        private List<CustomerMovementDto> Movements(Guid customerId)
        {
            // Called only for its CustomerNotExists check.
            GetExistingCustomer(customerId);
            // Maps a points log id to the operation type code and the sale or exchange id. A log
            // written by an invalidation gets the same entry as the original, so both movements of
            // an invalidated exchange carry the same OperationType and OperationId.
            var operations = new Dictionary<int, KeyValuePair<string, int>>();
            foreach (Sale sale in _context.Query<Sale>().Where(s => s.CustomerId == customerId && s.PointsLogId != null))
                operations[sale.PointsLogId.Value] = new KeyValuePair<string, int>(CodeConst.MovementOperationType.Sale.Code, sale.Id);
            foreach (Exchange exchange in _context.Query<Exchange>().Where(e => e.CustomerId == customerId && e.PointsLogId != null))
                operations[exchange.PointsLogId.Value] = new KeyValuePair<string, int>(CodeConst.MovementOperationType.Exchange.Code, exchange.Id);
            foreach (Sale sale in _context.Query<Sale>().Where(s => s.CustomerId == customerId && s.InvalidatedPointsLogId != null))
                operations[sale.InvalidatedPointsLogId.Value] = new KeyValuePair<string, int>(CodeConst.MovementOperationType.Sale.Code, sale.Id);
            foreach (Exchange exchange in _context.Query<Exchange>().Where(e => e.CustomerId == customerId && e.InvalidatedPointsLogId != null))
                operations[exchange.InvalidatedPointsLogId.Value] = new KeyValuePair<string, int>(CodeConst.MovementOperationType.Exchange.Code, exchange.Id);

            // The logs are loaded with ToList before the projection, so the dictionary lookups run
            // in memory. A log that no sale or exchange points at gets a null OperationType and
            // OperationId.
            return _context.Query<CustomerPointsLog>().Where(l => l.CustomerId == customerId).OrderBy(l => l.LogDate).ToList()
                .Select(l => new CustomerMovementDto
                {
                    Id = l.Id,
                    Date = l.LogDate,
                    Points = l.Points,
                    OperationType = operations.ContainsKey(l.Id) ? operations[l.Id].Key : null,
                    OperationId = operations.ContainsKey(l.Id) ? operations[l.Id].Value.ToString() : null
                }).ToList();
        }

        /// <summary>The movements that pass the filter, with the balance of all of them.</summary>
        private CustomerMovementsDto ToMovements(Guid customerId, Func<CustomerMovementDto, bool> filter)
        {
            // The balance is summed over all movements before the filter is applied, so a date or
            // operation filter shortens the list but leaves Points unchanged. For example, logs of
            // +100, -30 and +30 give Points 100 even when only the -30 is returned.
            List<CustomerMovementDto> movements = Movements(customerId);
            return new CustomerMovementsDto
            {
                CustomerId = customerId,
                Points = movements.Sum(m => m.Points),
                Movements = movements.Where(filter).ToList()
            };
        }

        #endregion
    }
}
