/*
 * Exposes location management and lookups as DTOs. Each public method builds a new LocationService
 * over SmartLoyaltyCtx, calls the matching domain method, and maps the resulting Location entities
 * through ConstructLocation. The paged query and the club and region lookups turn a DataException
 * into a DistributedServiceException carrying the FailedConnectDatabase message and code. Add,
 * modify, the children query and both GetLocation overloads let exceptions pass unchanged. Mapping
 * follows the parent chain recursively, so each returned DTO carries its ancestors.
 */
namespace VallaLio.Solution.SmartLoyalty.Service.LocationContext {
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using VallaLio.Business.Membership.Service.UserManagement;
    using VallaLio.Seed.NLayer.Data;
    using VallaLio.Seed.NLayer.ExceptionHandling;
    using VallaLio.Solution.SmartLoyalty.Code;
    using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
    using VallaLio.Solution.SmartLoyalty.Service.BaseDto;

    /// <summary>
    /// Handles the location application service functions.
    /// </summary>
    internal class LocationApplicationService : ILocationApplicationService {
        /// <summary>
        /// Data context for every LocationService created per call; it has no default here and must
        /// be set before any method runs.
        /// </summary>
        public IDataContext SmartLoyaltyCtx {
            get;
            set;
        }

        public IUserManagementApplicationService UserManagementSvc {
            get;
            set;
        }

        /// <summary>
        /// The result is built from the Location the domain service returns, not from the passed
        /// DTO, so it reflects whatever that service stored or changed.
        /// </summary>
        public LocationDto AddLocation(LocationDto locationInfo) {
            var locationService = new LocationService(SmartLoyaltyCtx);
            return LocationToDto(locationService.AddLocation(locationInfo));
        }

        public LocationDto ModifyLocation(LocationDto locationInfo) {
            var locationService = new LocationService(SmartLoyaltyCtx);
            return LocationToDto(locationService.ModifyLocation(locationInfo));
        }

        /// <summary>
        /// A null locationId and the sorted flag pass straight through; what they select is decided
        /// by the domain service.
        /// </summary>
        public ICollection<LocationDto> QueryChildrenLocation(int? locationId = null, bool sorted = false) {
            var locationService = new LocationService(SmartLoyaltyCtx);
            return LocationsToDto(locationService.QueryChildrenLocation(locationId, sorted));
        }

        public ICollection<LocationDto> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null) {
            // Only DataException is mapped to the database-failure code; any other exception
            // propagates exactly as thrown.
            try {
                var locationService = new LocationService(SmartLoyaltyCtx);
                return LocationsToDto(locationService.QueryLocation(pageIndex, pageSize, sortInfo, filterInfo));
            } catch (DataException) {
                throw new DistributedServiceException(
                    BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code,
                    null);
            }
        }



        public ICollection<LocationDto> GetStatesWithClub() {
            try {
                var locationService = new LocationService(SmartLoyaltyCtx);
                return LocationsToDto(locationService.GetStatesWithClub());
            } catch (DataException) {
                throw new DistributedServiceException(
                    BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code,
                    null);
            }
        }
        public ICollection<LocationDto> GetCitiesWithOutRegion(int stateId) {
            try {
                var locationService = new LocationService(SmartLoyaltyCtx);
                return LocationsToDto(locationService.GetCitiesWithOutRegion(stateId));
            } catch (DataException) {
                throw new DistributedServiceException(
                    BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code,
                    null);
            }
        }



        public ICollection<LocationDto> GetCitiesWithClub(int stateId) {
            try {
                var locationService = new LocationService(SmartLoyaltyCtx);
                return LocationsToDto(locationService.GetCitiesWithClub(stateId));
            } catch (DataException) {
                throw new DistributedServiceException(
                    BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code,
                    null);
            }
        }

        /// <summary>
        /// A null result from the domain lookup becomes a null DTO through ConstructLocation, not
        /// an exception.
        /// </summary>
        public LocationDto GetCityWithClub(int cityId) {
            try {
                var locationService = new LocationService(SmartLoyaltyCtx);
                return LocationToDto(locationService.GetCityWithClub(cityId));
            } catch (DataException) {
                throw new DistributedServiceException(
                    BusinessRulesCode.FailedConnectDatabase.Message,
                    BusinessRulesCode.FailedConnectDatabase.Code,
                    null);
            }
        }

        public LocationDto GetLocation(int locationId) {
            var locationService = new LocationService(SmartLoyaltyCtx);
            return LocationToDto(locationService.GetLocation(locationId));
        }

        /// <summary>
        /// Overload of the id lookup that finds the location by its code; it also passes exceptions
        /// through untranslated.
        /// </summary>
        public LocationDto GetLocation(string code) {
            var locationService = new LocationService(SmartLoyaltyCtx);
            return LocationToDto(locationService.GetLocation(code));
        }

        private static LocationDto LocationToDto(Location location) {
            return ConstructLocation(location);
        }

        /// <summary>
        /// Each item goes through ConstructLocation, so a null entry becomes a null element in the
        /// list. A null sequence itself makes Select throw ArgumentNullException.
        /// </summary>
        private static ICollection<LocationDto> LocationsToDto(IEnumerable<Location> locations) {
            return locations.Select(ConstructLocation).ToList();
        }

        /// <summary>
        /// Recursive on ParentLocation. For a chain A with parent B with parent C, three nested
        /// DTOs are built, and recursion stops at the first null parent. A cycle in the parent
        /// links would never end.
        /// </summary>
        private static LocationDto ConstructLocation(Location location) {
            if (location != null) {
                // Null Attributes become an empty list, so consumers can enumerate without a null
                // check. Poi stays null when the entity has none.
                var locationDto = new LocationDto {
                    Attributes = location.Attributes == null ? new List<AttributeValueDto>() :
                        location.Attributes.Select(
                        s=> new AttributeValueDto{
                            AttributeCode = s.AttributeCode,
                            Id = s.Id,
                            Value = s.Value
                            }
                        ).ToList(),
                    Code = location.Code,
                    Description = location.Description,
                    Id = location.Id,
                    LocationTypeCode = location.LocationTypeCode,
                    Name = location.Name,
                    ParentLocationId = location.ParentLocationId,
                    ParentLocation = ConstructLocation(location.ParentLocation),
                    Poi = location.Poi == null ? null : new PoiDto {
                        Id = location.Id,
                        South = location.Poi.South,
                        Lat = location.Poi.Lat,
                        East = location.Poi.East,
                        Lng = location.Poi.Lng,
                        West = location.Poi.West,
                        North = location.Poi.North

                    }
                };
                return locationDto;
            }
            // Returning null for a null input is what ends the parent recursion and lets single
            // lookups return null DTOs.
            return null;
        }
    }
}
