using System;
using VallaLio.Solution.LoyaltyApplication.Domain.StaffContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A staff member of a franchise group, with a user account.</summary>
    public class FranchiseStaff
    {
        public Guid Id { get; set; }
        public virtual Staff Staff { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public virtual FranchiseGroup FranchiseGroup { get; set; }
        public Guid UserId { get; set; }
    }
}
