/*
 * Declares the location operations, keyed by int ids or, in one GetLocation overload, by a string
 * code. It covers adding and modifying a LocationDto, the children of a location, a paged query,
 * and lookups of states and cities by whether they have a club or a region.
 */
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;

namespace VallaLio.Solution.SmartLoyalty.Service.LocationContext
{
    public interface ILocationApplicationService
    {
        LocationDto AddLocation(LocationDto locationInfo);
        LocationDto ModifyLocation(LocationDto locationInfo);
        ICollection<LocationDto> QueryChildrenLocation(int? locationId = null, bool sorted = false);
        /// <summary>
        /// Unlike the other paged queries declared here, this one takes a collection of FilterInfo
        /// rather than a single one.
        /// </summary>
        ICollection<LocationDto> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);
        ICollection<LocationDto> GetStatesWithClub();
        ICollection<LocationDto> GetCitiesWithOutRegion(int stateId);
        ICollection<LocationDto> GetCitiesWithClub(int stateId);
        LocationDto GetCityWithClub(int cityId);
        LocationDto GetLocation(int locationId);
        LocationDto GetLocation(string code);
    }
}
