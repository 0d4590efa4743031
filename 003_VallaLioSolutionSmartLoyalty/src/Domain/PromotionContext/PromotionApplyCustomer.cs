/*
 * Links one promotion to one customer by the promotion's int id and the customer's Guid;
 * PromotionService.ApplyTo rebuilds these rows and PromotionCustomerByAvailibility matches on
 * CustomerId.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>A customer to whom a promotion applies.</summary>
    public class PromotionApplyCustomer
    {
        public int Id { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
