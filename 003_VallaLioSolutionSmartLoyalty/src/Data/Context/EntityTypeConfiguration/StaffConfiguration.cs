/*
 * Maps Staff as the optional dependent of Person: each Staff requires a Person, and a Person has
 * zero or one Staff.
 */
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class StaffConfiguration : EntityTypeConfiguration<Staff>
    {
        public StaffConfiguration()
        {
            this.HasRequired(p => p.Person).WithOptional(b => b.Staff);
        }
    }
}
