/*
 * Maps location and telco domain entities to their DTOs with a type adapter the factory creates on
 * each call. The collection methods materialize the input with ToList, adapt it to a List of DTOs
 * and return that list as an array.
 */
using VallaLio.Seed.Adapter;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;

namespace VallaLio.Solution.LoyaltyApplication.Service.SupportContext
{
    internal static class LocationSvcHelper
    {
        #region internal methods
        public static LocationDto LocationToDto(Location location)
        {
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return typeAdapter.Adapt<LocationDto>(location);
        }

        public static ICollection<LocationDto> LocationsToDto(IEnumerable<Location> locations)
        {
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // The returned array has a fixed size, so calling Add or Remove through the
            // ICollection throws NotSupportedException.
            return typeAdapter.Adapt<List<LocationDto>>(locations.ToList()).ToArray();
        }

        public static ICollection<TelcoDto> TelcosToDto(IEnumerable<Telco> telcos)
        {
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return typeAdapter.Adapt<List<TelcoDto>>(telcos.ToList()).ToArray();
        }
        #endregion
    }
}
