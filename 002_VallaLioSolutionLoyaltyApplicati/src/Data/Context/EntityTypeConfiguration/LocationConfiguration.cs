/*
 * Makes Location a self-referencing tree: ParentLocationId is an optional foreign key to another
 * Location, and Locations lists that location's children.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;

    public class LocationConfiguration : EntityTypeConfiguration<Location>
    {
        public LocationConfiguration()
        {
            this.HasOptional(s => s.ParentLocation).WithMany(s => s.Locations).HasForeignKey(s => s.ParentLocationId);
        }
    }
}
