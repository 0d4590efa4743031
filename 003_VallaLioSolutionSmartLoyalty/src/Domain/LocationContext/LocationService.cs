using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;

namespace VallaLio.Solution.SmartLoyalty.Domain.LocationContext
{
    /// <summary>
    /// Locations form a tree (country, state, city). A city "with a club" is one where a branch
    /// office of the programme has its address, and a state with a club is the parent of such a
    /// city (BranchOffice -> Address -> Location is the only link from the programme to a location).
    /// </summary>
    public class LocationService
    {
        private readonly IDataContext _context;

        public LocationService(IDataContext context)
        {
            _context = context;
        }

        public Location AddLocation(LocationDto locationInfo)
        {
            CheckCode(locationInfo.Code, 0);
            CheckParent(locationInfo.ParentLocationId, 0);
            var location = new Location();
            Assign(location, locationInfo);
            _context.Add(location);
            _context.SaveChanges();
            return location;
        }

        public Location ModifyLocation(LocationDto locationInfo)
        {
            var location = GetLocation(locationInfo.Id);
            if (location == null)
            {
                throw BusinessRulesCode.LocationNotExists.NewBusinessException();
            }
            CheckCode(locationInfo.Code, location.Id);
            CheckParent(locationInfo.ParentLocationId, location.Id);
            Assign(location, locationInfo);
            _context.SaveChanges();
            return location;
        }

        /// <summary>
        /// The children of the location, or the top-level locations when locationId is null;
        /// sorted orders them by name.
        /// </summary>
        public IEnumerable<Location> QueryChildrenLocation(int? locationId, bool sorted)
        {
            var query = _context.Query<Location>().Where(l => l.ParentLocationId == locationId);
            return sorted ? query.OrderBy(l => l.Name).ToList() : query.ToList();
        }

        public IEnumerable<Location> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            var query = _context.Query<Location>().FilterBy(filterInfo);
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        public IEnumerable<Location> GetStatesWithClub()
        {
            var stateIds = CitiesWithClub().Select(c => c.ParentLocationId).ToList();
            return _context.Query<Location>().Where(l => stateIds.Contains(l.Id)).OrderBy(l => l.Name).ToList();
        }

        public IEnumerable<Location> GetCitiesWithClub(int stateId)
        {
            return CitiesWithClub().Where(c => c.ParentLocationId == stateId).OrderBy(c => c.Name).ToList();
        }

        /// <summary>The city when it has a club, else null.</summary>
        public Location GetCityWithClub(int cityId)
        {
            return CitiesWithClub().FirstOrDefault(c => c.Id == cityId);
        }

        /// <summary>The cities of the state that no region holds yet.</summary>
        public IEnumerable<Location> GetCitiesWithOutRegion(int stateId)
        {
            var inRegion = _context.Query<RegionLocation>().Select(r => r.LocationId);
            return _context.Query<Location>()
                .Where(l => l.ParentLocationId == stateId && !inRegion.Contains(l.Id))
                .OrderBy(l => l.Name).ToList();
        }

        public Location GetLocation(int locationId)
        {
            return _context.Query<Location>().FirstOrDefault(l => l.Id == locationId);
        }

        public Location GetLocation(string code)
        {
            return _context.Query<Location>().FirstOrDefault(l => l.Code == code);
        }

        private IQueryable<Location> CitiesWithClub()
        {
            var cityIds = from b in _context.Query<BranchOffice>()
                          join a in _context.Query<Address>() on b.AddressId equals (int?)a.Id
                          select a.LocationId;
            return _context.Query<Location>().Where(l => cityIds.Contains(l.Id));
        }

        private void CheckCode(string code, int locationId)
        {
            if (!string.IsNullOrEmpty(code) && _context.Query<Location>().Any(l => l.Code == code && l.Id != locationId))
            {
                throw BusinessRulesCode.LocationCodeExists.NewBusinessException();
            }
        }

        /// <summary>
        /// The parent must exist and must not be the location itself or one of its descendants,
        /// which would make the tree a loop.
        /// </summary>
        private void CheckParent(int? parentLocationId, int locationId)
        {
            if (!parentLocationId.HasValue)
            {
                return;
            }
            var ancestor = GetLocation(parentLocationId.Value);
            while (ancestor != null && ancestor.Id != locationId && ancestor.ParentLocationId.HasValue)
            {
                ancestor = GetLocation(ancestor.ParentLocationId.Value);
            }
            if (ancestor == null || ancestor.Id == locationId)
            {
                throw BusinessRulesCode.LocationParentInvalid.NewBusinessException();
            }
        }

        /// <summary>
        /// Copies the fields (the context sets ParentLocation from ParentLocationId at
        /// SaveChanges); an attribute replaces the value of the same code or is added.
        /// </summary>
        private static void Assign(Location location, LocationDto locationInfo)
        {
            location.Code = locationInfo.Code;
            location.Name = locationInfo.Name;
            location.Description = locationInfo.Description;
            location.LocationTypeCode = locationInfo.LocationTypeCode;
            location.ParentLocationId = locationInfo.ParentLocationId;
            // A complex type is never null in EF6: a location without a point of interest stores an empty one.
            location.Poi = locationInfo.Poi == null ? new Poi() : new Poi
            {
                Lat = locationInfo.Poi.Lat,
                Lng = locationInfo.Poi.Lng,
                North = locationInfo.Poi.North,
                South = locationInfo.Poi.South,
                East = locationInfo.Poi.East,
                West = locationInfo.Poi.West
            };
            location.Attributes = location.Attributes ?? new List<LocationAttributeValue>();
            foreach (var attributeInfo in locationInfo.Attributes ?? new List<AttributeValueDto>())
            {
                var attribute = location.Attributes.FirstOrDefault(a => a.AttributeCode == attributeInfo.AttributeCode);
                if (attribute == null)
                {
                    attribute = new LocationAttributeValue { AttributeCode = attributeInfo.AttributeCode };
                    location.Attributes.Add(attribute);
                }
                attribute.Value = attributeInfo.Value;
            }
        }
    }
}
