using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Domain.StaffContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>A loyalty customer; shares its key with its person.</summary>
    public class Customer
    {
        public Guid Id { get; set; }
        [Required]
        public virtual Person Person { get; set; }
        public Guid UserId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public Guid RegisterById { get; set; }
        public virtual BranchOffice RegisterBy { get; set; }
        /// <summary>The staff member who enrolled the customer.</summary>
        public Guid? EnrolledId { get; set; }
        public virtual Staff Enrolled { get; set; }
        /// <summary>When the signed sign-up form was checked and filed; null while it is not.</summary>
        public DateTimeOffset? ArchivedForm { get; set; }
        public virtual ICollection<CustomerCard> Cards { get; set; }
        public virtual ICollection<CustomerPointsLog> PointsLog { get; set; }
        public virtual ICollection<Sale> Sales { get; set; }
    }
}
