/*
 * RegionBaseDto holds a region's own fields, and RegionDto adds the ids of its locations.
 * RegionLocationDto ties one location to one region by id and can also carry that region's base
 * data.
 */
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.RegionContext
{
    public class RegionBaseDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class RegionDto : RegionBaseDto
    {
        /// <summary>The locations that form the region.</summary>
        public List<int> LocationIds { get; set; }
    }

    public class RegionLocationDto
    {
        public int RegionId { get; set; }
        public int LocationId { get; set; }
        public RegionBaseDto Region { get; set; }
    }
}
