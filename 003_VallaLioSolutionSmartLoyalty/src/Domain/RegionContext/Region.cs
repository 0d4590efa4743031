using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Domain.RegionContext
{
    /// <summary>A commercial region: a named group of locations.</summary>
    public class Region
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public virtual ICollection<RegionLocation> RegionLocations { get; set; }
    }

    /// <summary>The assignment of one location to its region (a location is in one region at most).</summary>
    public class RegionLocation
    {
        public int Id { get; set; }
        public int RegionId { get; set; }
        public virtual Region Region { get; set; }
        public int LocationId { get; set; }
    }
}
