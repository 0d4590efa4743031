/*
 * Exposes customer operations by building a new CustomerService over the injected
 * LoyaltyApplicationCtx on each call and mapping the Customer entities it returns to DTOs. Both
 * injected properties must be set before use, and UserManagementSvc is passed on only when a
 * customer is added or modified. Single and list mappings add the customer's newest active card
 * and an archived-form flag on top of the adapter's output, while mailing results map only each
 * customer's Person. The two list queries turn an Entity Framework ProviderIncompatibleException
 * into a DistributedServiceException carrying the FailedConnectDatabase message and code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity.Core;
using System.Linq;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.CustomerContext
{
    /// <summary>
    /// Customer Application Service
    /// </summary>
    internal class CustomerApplicationService : ICustomerApplicationService
    {
        /// <summary>
        /// Data context handed to every CustomerService created here; it is assigned from outside
        /// and read on each call, so it must be set before the first one.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        /// <summary>
        /// Read only by AddCustomer and ModifyCustomer, which pass it to the domain service; the
        /// other methods work without it.
        /// </summary>
        public IUserManagementApplicationService UserManagementSvc { get; set; }

        public CustomerDto AddCustomer(CustomerAddDto customerInfo)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return AdaptCustomerToDto(customerDomainService.AddCustomer(customerInfo, UserManagementSvc));
        }
        public CustomerDto ModifyCustomer(CustomerDto customerInfo)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return AdaptCustomerToDto(customerDomainService.ModifyCustomer(customerInfo, UserManagementSvc));
        }
        public CustomerDto GetCustomer(Guid customerId)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return AdaptCustomerToDto(customerDomainService.GetCustomer(customerId));
        }
        public CustomerDto GetCustomer(string uidCode, string uidSerie)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return AdaptCustomerToDto(customerDomainService.GetCustomer(uidCode, uidSerie));
        }
        /// <summary>
        /// Staff, count and movement results come back from the domain service already as DTOs, so
        /// they are returned without going through the adapter.
        /// </summary>
        public StaffEnrolledDto GetEnrolledStaff(Guid customerId)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return customerDomainService.GetEnrolledStaff(customerId);
        }
        public CustomerDto AddNewCustomerCard(Guid customerId, CardDto newCustomerCardInfo)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return AdaptCustomerToDto(customerDomainService.AddCustomerCard(customerId, newCustomerCardInfo));
        }
        /// <summary>
        /// A ProviderIncompatibleException raised while querying reaches callers as a
        /// DistributedServiceException with the FailedConnectDatabase message and code; any other
        /// exception passes through unchanged.
        /// </summary>
        public ICollection<CustomerDto> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
                return AdaptListCustomerToDto(customerDomainService.QueryCustomer(pageIndex, pageSize, sortInfo, filterInfo));
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                                                              BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        public ICollection<CustomerForMailingDto> GetCustomerForMailing(
            ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
                // ToList runs the domain result inside the try block, so a deferred query that
                // fails at the provider is still caught and translated.
                return
                    AdaptListCustomerMailingToDto(customerDomainService.GetCustomerForMailing(filterInfo).ToList());
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message,
                                                              BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Unlike the two list queries, counting does not translate ProviderIncompatibleException,
        /// so that error reaches callers as is.
        /// </summary>
        public int CountCustomer(ICollection<FilterInfo> filterInfo = null)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return customerDomainService.CountCustomer(filterInfo);
        }
        public CustomerMovementsDto GetCustomerMovements(Guid customerId)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return customerDomainService.GetCustomerMovements(customerId);
        }

        public CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return customerDomainService.GetCustomerMovementsByDate(customerId, fromDate, toDate);
        }

        public CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType)
        {
            var customerDomainService = new CustomerService(LoyaltyApplicationCtx);
            return customerDomainService.GetCustomerMovementsByCode(customerId, operationId, operationType);
        }

        /// <summary>
        /// Adapts the entity, then overwrites Card and VisedAndFiled from it. Card is the newest
        /// card without a DeactivatedDate: with cards activated at times 1 and 5 where the time-5
        /// card is deactivated, the time-1 card is chosen. If every card is deactivated, Card keeps
        /// whatever the adapter produced. VisedAndFiled is true exactly when an archived form is
        /// attached.
        /// </summary>
        private static CustomerDto AdaptCustomerToDto(Customer customer)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            var customerDto = typeAdapter.Adapt<CustomerDto>(customer);
            // A null customer skips both overrides, so the result is whatever the adapter returns
            // for null.
            if (customer != null)
            {
                var lastActiveCard = customer.Cards.Where(c => !c.Card.DeactivatedDate.HasValue).OrderByDescending(t => t.Card.ActivatedDate).FirstOrDefault();
                if (lastActiveCard != null)
                {
                    customerDto.Card = typeAdapter.Adapt<CardDto>(lastActiveCard.Card);
                }
                customerDto.VisedAndFiled = customer.ArchivedForm != null;
            }
            return customerDto;
        }

        /// <summary>
        /// Adapts the whole list first, then pairs each entity with its DTO by Id and applies the
        /// same card and archived-form rules as AdaptCustomerToDto. Every DTO whose Id matches an
        /// entity is updated, and the nested loops compare each entity with each DTO.
        /// </summary>
        private static ICollection<CustomerDto> AdaptListCustomerToDto(IEnumerable<Customer> customers)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            var customerDtos = typeAdapter.Adapt<List<CustomerDto>>(customers);
            foreach (var customer in customers)
            {
                foreach (var customerDto in customerDtos)
                {
                    if (customer.Id == customerDto.Id)
                    {
                        var lastActiveCard = customer.Cards.Where(c => !c.Card.DeactivatedDate.HasValue).OrderByDescending(t => t.Card.ActivatedDate).FirstOrDefault();
                        if (lastActiveCard != null)
                        {
                            customerDto.Card = typeAdapter.Adapt<CardDto>(lastActiveCard.Card);
                        }
                        customerDto.VisedAndFiled = customer.ArchivedForm != null;
                    }
                }
            }
            return customerDtos;
        }

        /// <summary>
        /// Maps only the Person of each customer, keeping input order; an empty sequence yields an
        /// empty collection.
        /// </summary>
        private static ICollection<CustomerForMailingDto> AdaptListCustomerMailingToDto(IEnumerable<Customer> customers)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            var customerDtos = new Collection<CustomerForMailingDto>();
            foreach (var customer in customers)
            {
                customerDtos.Add(typeAdapter.Adapt<CustomerForMailingDto>(customer.Person));
            }
            return customerDtos;
        }
    }
}
