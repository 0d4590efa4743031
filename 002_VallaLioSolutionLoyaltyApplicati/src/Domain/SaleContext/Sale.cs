/*
 * Records one sale at a branch office, with its lines and the points it moved. SaleService fills
 * PointsLog when the sale names a registered customer, or SalePendingAffiliate when it names an
 * unregistered card or document. It sets InvalidatedPointsLog when a customer's sale is
 * invalidated.
 */
using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>A sale at a branch office, which earns the customer points.</summary>
    public class Sale
    {
        public int Id { get; set; }
        public DateTimeOffset SaleDate { get; set; }
        public bool Delivery { get; set; }
        public string PaymentTypeCode { get; set; }
        /// <summary>
        /// Null when the sale logged no points for a customer. The points report skips such sales.
        /// </summary>
        public int? PointsLogId { get; set; }
        public virtual CustomerPointsLog PointsLog { get; set; }
        /// <summary>
        /// The reversing entry, carrying the opposite points. Once it is set, InvalidateSale
        /// refuses the sale as already invalidated.
        /// </summary>
        public int? InvalidatedPointsLogId { get; set; }
        public virtual CustomerPointsLog InvalidatedPointsLog { get; set; }
        public Guid? CustomerCardId { get; set; }
        public virtual CustomerCard CustomerCard { get; set; }
        public Guid? CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        /// <summary>
        /// InvalidateSale finds a sale only together with this office id.
        /// </summary>
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public virtual SalePendingAffiliate SalePendingAffiliate { get; set; }
        public virtual ICollection<SaleDetail> Detail { get; set; }
    }
}
