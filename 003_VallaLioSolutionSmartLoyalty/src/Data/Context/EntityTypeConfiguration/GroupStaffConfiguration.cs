/*
 * Maps two links for GroupStaff. One is an optional self-reference through a nullable DependOfId,
 * with the children listed in Dependents. The other is a required Staff that owns zero or one
 * GroupStaff.
 */
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class GroupStaffConfiguration : EntityTypeConfiguration<GroupStaff>
    {
        public GroupStaffConfiguration()
        {
            this.HasOptional(s => s.DependOf).WithMany(s => s.Dependents).HasForeignKey(s => s.DependOfId);
            this.HasRequired(p => p.Staff).WithOptional(b => b.GroupStaff);
        }
    }
}
