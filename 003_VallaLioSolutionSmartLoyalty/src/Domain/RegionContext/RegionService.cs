/*
 * Creates, edits and looks up regions and their location links, enforcing two rules: region codes
 * are unique and a location sits in one region at most. AddRegion and ModifyRegion check the code,
 * then share Apply, which checks the locations and rebuilds the links, and only then call
 * SaveChanges, so a broken rule throws before SaveChanges is reached.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Service.RegionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.RegionContext
{
    /// <summary>Regions and the locations assigned to them.</summary>
    public class RegionService
    {
        private readonly IDataContext _context;

        public RegionService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>A region code is unique, and a location belongs to one region at most.</summary>
        public Region AddRegion(RegionDto regionInfo)
        {
            if (_context.Query<Region>().Any(r => r.Code == regionInfo.Code))
                throw BusinessRulesCode.RegionCodeExists.NewBusinessException();

            var region = new Region { RegionLocations = new List<RegionLocation>() };
            Apply(region, regionInfo);
            _context.Add(region);
            _context.SaveChanges();
            return region;
        }

        public Region ModifyRegion(RegionDto regionInfo)
        {
            var region = GetRegion(regionInfo.Id);
            if (region == null)
                throw BusinessRulesCode.RegionNotExists.NewBusinessException();
            // Excludes the region's own id so that keeping its current code passes; a code held by
            // another region throws.
            if (_context.Query<Region>().Any(r => r.Code == regionInfo.Code && r.Id != regionInfo.Id))
                throw BusinessRulesCode.RegionCodeExists.NewBusinessException();

            Apply(region, regionInfo);
            _context.SaveChanges();
            return region;
        }

        private void Apply(Region region, RegionDto regionInfo)
        {
            region.Code = regionInfo.Code;
            region.Name = regionInfo.Name;
            region.Description = regionInfo.Description;
            // A null LocationIds leaves the links as they are; an empty list removes them all.
            if (regionInfo.LocationIds == null) return;

            var locationIds = regionInfo.LocationIds.Distinct().ToList();
            // Runs before any link changes, so a conflict leaves the region's links untouched.
            if (_context.Query<RegionLocation>().Any(l => locationIds.Contains(l.LocationId) && l.RegionId != region.Id))
                throw BusinessRulesCode.LocationInOtherRegion.NewBusinessException();

            // Removes links no longer listed and adds missing ones, keeping the rest: current {1,
            // 2} with input {2, 3} removes 1, keeps 2 and adds 3.
            foreach (var link in region.RegionLocations.Where(l => !locationIds.Contains(l.LocationId)).ToList())
                _context.Remove(link);
            foreach (var locationId in locationIds.Where(id => region.RegionLocations.All(l => l.LocationId != id)))
                region.RegionLocations.Add(new RegionLocation { LocationId = locationId });
        }

        public IEnumerable<Region> QueryRegion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Filtered with FilterBy in the same way as CountRegion, so the count matches these
            // pages.
            return _context.Query<Region>().FilterBy(filterInfo).SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public IEnumerable<Region> QueryRegion()
        {
            return _context.Query<Region>();
        }

        public Region GetRegion(int regionId)
        {
            return _context.Query<Region>().FirstOrDefault(r => r.Id == regionId);
        }

        /// <summary>The regions that hold any of the locations.</summary>
        public IEnumerable<Region> GetRegionByLocationId(List<int> listlocationId)
        {
            // Distinct returns a region once even when several of the listed locations belong to
            // it.
            return _context.Query<RegionLocation>().Where(l => listlocationId.Contains(l.LocationId))
                           .Select(l => l.Region).Distinct().ToList();
        }

        public int CountRegion(FilterInfo filterInfo)
        {
            return _context.Query<Region>().FilterBy(filterInfo).Count();
        }

        public RegionLocation GetRegionLocationByLocationId(int locationId)
        {
            // Null when the location has no region; Apply keeps each location to one region, so at
            // most one link is expected.
            return _context.Query<RegionLocation>().FirstOrDefault(l => l.LocationId == locationId);
        }
    }
}
