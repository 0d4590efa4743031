/*
 * Adds and reads locations in a tree linked by ParentLocationId, with each location's coded
 * attributes stored alongside it. AddLocation checks the code and the parent before building the
 * entity, then saves it and its attributes in one call. The query methods read children, pages or
 * single locations.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Domain.LocationContext
{
    /// <summary>Locations form a tree (country, state, city); the code identifies a location.</summary>
    public class LocationService
    {
        private readonly IDataContext _context;

        public LocationService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>A location code is unique, and the parent, when given, must exist.</summary>
        public Location AddLocation(LocationDto locationInfo)
        {
            // The code is compared against every location, so it cannot repeat even under a
            // different parent.
            if (_context.Query<Location>().Any(l => l.Code == locationInfo.Code))
                throw BusinessRulesCode.LocationCodeExists.NewBusinessException();
            Location parent = null;
            // A null ParentLocationId makes a top-level location; an id that matches nothing
            // throws LocationNotExists before anything is added.
            if (locationInfo.ParentLocationId.HasValue)
            {
                parent = GetLocation(locationInfo.ParentLocationId.Value);
                if (parent == null)
                    throw BusinessRulesCode.LocationNotExists.NewBusinessException();
            }

            // Null Attributes become an empty list, so a new location never has a null collection,
            // and each DTO entry becomes one LocationAttributeData with the same code and value.
            var location = new Location
            {
                Code = locationInfo.Code,
                Name = locationInfo.Name,
                Description = locationInfo.Description,
                LocationTypeCode = locationInfo.LocationTypeCode,
                ParentLocation = parent,
                Attributes = (locationInfo.Attributes ?? new List<AttributeValueDto>())
                    .Select(a => new LocationAttributeData { AttributeCode = a.AttributeCode, Value = a.Value }).ToList()
            };
            _context.Add(location);
            _context.SaveChanges();
            return location;
        }

        /// <summary>The children of the location, or the top-level locations when locationId is null; sorted orders them by name.</summary>
        public IEnumerable<Location> QueryChildrenLocation(int? locationId, bool sorted)
        {
            var query = _context.Query<Location>().Where(l => l.ParentLocationId == locationId);
            // With sorted false the rows come in the store's order.
            return sorted ? query.OrderBy(l => l.Name).ToList() : query.ToList();
        }

        public IEnumerable<Location> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            var query = _context.Query<Location>().FilterBy(filterInfo);
            // No default sort is added, so sortInfo is passed as given.
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        public Location GetLocation(int locationId)
        {
            return _context.Query<Location>().FirstOrDefault(l => l.Id == locationId);
        }

        public Location GetLocation(string code)
        {
            return _context.Query<Location>().FirstOrDefault(l => l.Code == code);
        }
    }
}
