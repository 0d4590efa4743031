/*
 * Builds a Location tree in which ParentLocationId points to an optional parent, and each parent
 * lists its children in Locations.
 */
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class LocationConfiguration : EntityTypeConfiguration<Location>
    {
        public LocationConfiguration()
        {
            this.HasOptional(s => s.ParentLocation).WithMany(s => s.Locations).HasForeignKey(s => s.ParentLocationId);
        }
    }
}
