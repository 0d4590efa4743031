/*
 * Copies regions and region-location links into their DTOs by hand, flattening a region's links
 * into a list of location ids.
 */
using System.Linq;
using VallaLio.Solution.SmartLoyalty.Service.RegionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.RegionContext
{
    public static class RegionAdapter
    {
        /// <summary>
        /// LocationIds is null when the region's link collection is null, and an empty list when
        /// the region has no links.
        /// </summary>
        public static RegionDto AdaptToRegionDto(Region region)
        {
            if (region == null) return null;
            return new RegionDto
            {
                Id = region.Id,
                Code = region.Code,
                Name = region.Name,
                Description = region.Description,
                LocationIds = region.RegionLocations == null ? null : region.RegionLocations.Select(l => l.LocationId).ToList()
            };
        }

        /// <summary>
        /// The nested Region comes from AdaptToRegionDto, so it is null when the link's Region is
        /// null.
        /// </summary>
        public static RegionLocationDto AdaptToRegionLocationDto(RegionLocation regionLocation)
        {
            if (regionLocation == null) return null;
            return new RegionLocationDto
            {
                RegionId = regionLocation.RegionId,
                LocationId = regionLocation.LocationId,
                Region = AdaptToRegionDto(regionLocation.Region)
            };
        }
    }
}
