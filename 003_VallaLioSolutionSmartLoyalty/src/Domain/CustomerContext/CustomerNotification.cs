/*
 * Holds one notification record; its Id gets a new Guid at construction, which
 * CustomerService.AddCustomerNotification replaces with the DTO's id.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A notification sent to a customer.</summary>
    public class CustomerNotification
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public string NotificationTypeCode { get; set; }
        public DateTimeOffset NotificationDate { get; set; }
        public string Data { get; set; }
    }
}
