using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Domain.StaffContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.GroupContext
{
    /// <summary>A staff member of the group, with a user account, in a tree of dependents.</summary>
    public class GroupStaff
    {
        public Guid Id { get; set; }
        public virtual Staff Staff { get; set; }
        public Guid? DependOfId { get; set; }
        public virtual GroupStaff DependOf { get; set; }
        public virtual ICollection<GroupStaff> Dependents { get; set; }
        public Guid UserId { get; set; }
    }
}
