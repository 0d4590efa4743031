/*
 * Links each GroupStaff to an optional GroupStaff it depends on through DependOfId, with
 * Dependents as the reverse collection.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;

    public class GroupStaffConfiguration : EntityTypeConfiguration<GroupStaff>
    {
        public GroupStaffConfiguration()
        {
            // Because the link is optional, DependOfId may be null, which marks a top-level row.
            this.HasOptional(s => s.DependOf).WithMany(s => s.Dependents).HasForeignKey(s => s.DependOfId);
        }
    }
}
