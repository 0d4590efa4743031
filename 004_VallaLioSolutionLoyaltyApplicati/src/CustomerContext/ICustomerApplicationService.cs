/*
 * Declares the customer operations of the loyalty application. They cover registering and changing
 * customers, lookup by id or document pair, and issuing new cards. They also cover paged, sorted
 * and filtered queries, mailing lists and points movements.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service.CustomerContext
{
    public interface ICustomerApplicationService
    {
        CustomerDto AddCustomer(CustomerAddDto customerInfo);
        CustomerDto ModifyCustomer(CustomerDto customerInfo);
        CustomerDto GetCustomer(Guid customerId);
        CustomerDto GetCustomer(string uidCode, string uidSerie);
        StaffEnrolledDto GetEnrolledStaff(Guid customerId);
        CustomerDto AddNewCustomerCard(Guid customerId, CardDto newCustomerCardInfo);
        /// <summary>
        /// CountCustomer takes the same filters, so the two calls pair up to build paged lists.
        /// </summary>
        ICollection<CustomerDto> QueryCustomer(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);
        ICollection<CustomerForMailingDto> GetCustomerForMailing(ICollection<FilterInfo> filterInfo = null);
        int CountCustomer(ICollection<FilterInfo> filterInfo = null);
        CustomerMovementsDto GetCustomerMovements(Guid customerId);
        CustomerMovementsDto GetCustomerMovementsByDate(Guid customerId, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// operationId and operationType are matched against CustomerMovementDto's OperationId and
        /// OperationType, which name a sale or an exchange.
        /// </summary>
        CustomerMovementsDto GetCustomerMovementsByCode(Guid customerId, string operationId, string operationType);
    }
}
