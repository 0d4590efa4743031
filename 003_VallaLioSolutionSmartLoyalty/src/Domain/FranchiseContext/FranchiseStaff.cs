using System;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A staff member of a franchise group, with a user account.</summary>
    public class FranchiseStaff
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid StaffId { get; set; }
        public virtual Staff Staff { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public virtual FranchiseGroup FranchiseGroup { get; set; }
        public Guid UserId { get; set; }
    }
}
