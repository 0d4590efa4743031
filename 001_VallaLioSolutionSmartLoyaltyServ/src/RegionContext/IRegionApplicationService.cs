/*
 * Declares the region operations, keyed by int id. It covers adding, modifying and getting a
 * RegionDto with its location ids, a paged query with a count, an unpaged list of RegionBaseDto
 * without locations, and lookups by one or many location ids.
 */
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.RegionContext
{
    public interface IRegionApplicationService
    {
        RegionDto AddRegion(RegionDto regionInfo);
        RegionDto ModifyRegion(RegionDto regionInfo);
        ICollection<RegionDto> QueryRegion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        ICollection<RegionBaseDto> QueryRegion();
        RegionDto GetRegion(int regionId);
        ICollection<RegionDto> GetRegionByLocationId(List<int> listlocationId);
        int CountRegion(FilterInfo filterInfo = null);
        RegionLocationDto GetRegionLocationByLocationId(int locationId);
    }
}
