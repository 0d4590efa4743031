using System;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.StaffContext
{
    /// <summary>A staff member; shares its key with its person.</summary>
    public class Staff
    {
        public Guid Id { get; set; }
        public virtual Person Person { get; set; }
        public virtual GroupStaff GroupStaff { get; set; }
    }
}
