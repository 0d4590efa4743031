/*
 * Records a promotion a customer won, linked through CustomerId; ValidToDate is a nullable
 * calendar date without offset, unlike the offset-based ActivatedDate.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A promotion a customer won, in force until ValidToDate.</summary>
    public class CustomerPromotion
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public int PromotionId { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public DateTime? ValidToDate { get; set; }
    }
}
