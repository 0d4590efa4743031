/*
 * Records one points exchange at a branch office: the customer who spent the points, the optional
 * card used, and the options and articles given. PointsLog holds the negative movement written
 * when the exchange is made. InvalidatedPointsLog, once set, holds the movement that gives the
 * points back, and a non-null value marks the exchange as invalidated.
 */
using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext
{
    /// <summary>An exchange of a customer's points for exchange options at a branch office.</summary>
    public class Exchange
    {
        public int Id { get; set; }
        public DateTimeOffset ExchangeDate { get; set; }
        public int? PointsLogId { get; set; }
        public virtual CustomerPointsLog PointsLog { get; set; }
        public int? InvalidatedPointsLogId { get; set; }
        public virtual CustomerPointsLog InvalidatedPointsLog { get; set; }
        public Guid? CustomerCardId { get; set; }
        public virtual CustomerCard CustomerCard { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public virtual ICollection<ExchangeDetail> Detail { get; set; }
    }
}
