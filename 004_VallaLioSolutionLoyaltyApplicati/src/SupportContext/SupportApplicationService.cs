/*
 * Serves support data: locations, telcos, ID types, log entries, calendar days and persons. Each
 * handler builds a new domain service over the shared LoyaltyApplicationCtx, calls it, and turns
 * the returned entities into DTOs. Locations and calendar days are mapped by hand, and the rest go
 * through an adapter from TypeAdapterFactory. ID-type lookups go instead to the injected
 * UserManagementSvc. The two paged queries turn an Entity Framework ProviderIncompatibleException
 * into a DistributedServiceException carrying the FailedConnectDatabase message and code. Both
 * dependency properties must be set before a handler that uses them is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Domain;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CalendarContext;
using VallaLio.Solution.LoyaltyApplication.Domain.LoggContext;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Service.CalendarContext;
using VallaLio.Solution.LoyaltyApplication.Service.LoggContext;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Business.Membership.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.SupportContext
{
	internal class SupportApplicationService : ISupportApplicationService
	{
		#region Dependencies

		/// <summary>
		/// Every handler except QueryUidType passes this same context to the domain service it
		/// creates, so they all read and write through one context.
		/// </summary>
		public IDataContext LoyaltyApplicationCtx { get; set; }
        /// <summary>
        /// Used only by QueryUidType, whose result is returned as it comes, with no mapping.
        /// </summary>
        public IUserManagementApplicationService UserManagementSvc { get; set; }

		#endregion
		
		#region Handler
		
		public LocationDto AddLocation(LocationDto locationInfo) 
		{
			var locationService = new LocationService(LoyaltyApplicationCtx);
			return LocationToDto(locationService.AddLocation(locationInfo));
		}

        public ICollection<LocationDto> QueryChildrenLocation(int? locationId = null, bool sorted = false)
        {
            var locationService = new LocationService(LoyaltyApplicationCtx);
            return LocationsToDto(locationService.QueryChildrenLocation(locationId, sorted));
        }

		public ICollection<LocationDto> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
		{
            // Only a provider-incompatible error is translated here; any other exception from the
            // service or the mapping propagates unchanged.
            try
            {
                var locationService = new LocationService(LoyaltyApplicationCtx);
                return LocationsToDto(locationService.QueryLocation(pageIndex, pageSize, sortInfo, filterInfo));
            }
			catch (System.Data.Entity.Core.ProviderIncompatibleException) 
			{
				throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
			}
		}

		public LocationDto GetLocation(int locationId) 
		{
			var locationService = new LocationService(LoyaltyApplicationCtx);
			return LocationToDto(locationService.GetLocation(locationId));
		}

        public LocationDto GetLocation(string code)
        {
            var locationService = new LocationService(LoyaltyApplicationCtx);
            return LocationToDto(locationService.GetLocation(code));
        }

        public ICollection<UidTypeDto> QueryUidType()
        {
            return UserManagementSvc.QueryUidType();
        }

		public ICollection<TelcoDto> QueryTelco()
		{
			var phoneService = new PhoneService(LoyaltyApplicationCtx);
			return TelcosToDto(phoneService.QueryTelco());
		}

		public LoggDto AddLogg(LoggAddDto loggInfo) 
		{
			var loggService = new LoggService(LoyaltyApplicationCtx);
			var adapter = TypeAdapterFactory.CreateTypeAdapter();
			return adapter.Adapt<LoggDto>(loggService.AddLogg(loggInfo), AdaptMode.Full);
		}
		
		/// <summary>
		/// Mapped by hand rather than through the adapter, so only Id, CalendarDate and
		/// CalendarDateType reach the caller.
		/// </summary>
		public CalendarDto AddCalendar(CalendarDto calendarInfo) 
		{
			var calendarService = new CalendarService(LoyaltyApplicationCtx);
			var calendar = calendarService.AddCalendar(calendarInfo);
			// CalendarDate is cut to its Date part, so a stored 2020-03-05 14:30 comes back as
			// 2020-03-05 00:00.
			return new CalendarDto 
			{
				Id = calendar.Id, 
				CalendarDate = calendar.CalendarDate.Date, 
				CalendarDateType = calendar.CalendarDateType
			};
		}
		
		public LoggDto GetLogg(int loggId) 
		{
			var loggService = new LoggService(LoyaltyApplicationCtx);
			var adapter = TypeAdapterFactory.CreateTypeAdapter();
			return adapter.Adapt<LoggDto>(loggService.GetLogg(loggId), AdaptMode.Full);
		}

		public ICollection<LoggDto> QueryLogg(int pageIndex, int pageSize, IEnumerable<SortInfo> sortInfo, FilterInfo filterInfo = null)
		{
			try 
			{
				var loggService = new LoggService(LoyaltyApplicationCtx);
				var adapter = TypeAdapterFactory.CreateTypeAdapter();
				// The whole page is adapted in one call into a List<LoggDto>, which also satisfies
				// the ICollection return type.
				return adapter.Adapt<List<LoggDto>>(loggService.QueryLogg(pageIndex, pageSize, sortInfo, filterInfo), AdaptMode.Full); 
			}
			catch (System.Data.Entity.Core.ProviderIncompatibleException)
			{
				throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
			}
		}

        #region Person
        public PersonDto GetPerson(Guid id)
        {
            var personService = new PersonService(LoyaltyApplicationCtx);
            return PersonToDto(personService.GetPerson(id));
        }

        public PersonDto GetPerson(string uidCode, string uidSerie)
        {
            var personService = new PersonService(LoyaltyApplicationCtx);
            return PersonToDto(personService.GetPerson(uidCode, uidSerie));
        }

        public PersonWithTypeDto GetPersonWithType(string uidCode, string uidSerie)
        {
            var personService = new PersonService(LoyaltyApplicationCtx);
            var person = personService.GetPerson(uidCode, uidSerie);
            // Stays null when no person matches the UID code and series, so callers get null
            // instead of an exception.
            PersonWithTypeDto personDto = null;
            if (person != null)
            {
                personDto = TypeAdapterFactory.CreateTypeAdapter().Adapt<PersonWithTypeDto>(person);
                // Both flags depend only on whether the related records are loaded and present; a
                // person who is both customer and staff gets both set to true.
                personDto.IsCustomer = person.Customer != null;
                personDto.IsStaff = person.Staff != null;
            }
            return personDto;
        }

        /// <summary>
        /// Returns null for a null person. Otherwise it adapts an anonymous object holding only the
        /// listed members, so Person members outside that list are never copied into the DTO.
        /// </summary>
        static PersonDto PersonToDto(Person person)
        {
            if (person != null)
                return TypeAdapterFactory.CreateTypeAdapter().Adapt<PersonDto>(new { person.Id, person.FirstName, person.LastName, person.GenderCode, person.BirthDate, person.Email, person.UidSerie, person.UidCode, person.Phones, person.Address, person.Children, person.Attributes });
            else
                return null;
        }
        #endregion
        #endregion

        #region Helper

        /// <summary>
        /// Single-location form of the same mapping, kept so the handlers can call one helper for
        /// single results and another for collections.
        /// </summary>
        static LocationDto LocationToDto(Location location)
		{
            return ConstructLocation(location);
		}
		
		static ICollection<LocationDto> LocationsToDto(IEnumerable<Location> locations)
		{
            // Each element goes through ConstructLocation, so a null element in the sequence
            // becomes a null entry in the list.
            return locations.Select(ConstructLocation).ToList();
		}

        /// <summary>
        /// Recursive: ParentLocation is built by calling this method on the parent, so the DTO
        /// carries the whole ancestor chain up to the first location whose parent is null. A null
        /// Attributes collection becomes an empty list, so callers never see null there.
        /// </summary>
        static LocationDto ConstructLocation(Location location)
        {
            if (location != null)
            {
                return new LocationDto {
                    Attributes = location.Attributes == null ? new List<AttributeValueDto>() : location.Attributes.Select(s => { return new AttributeValueDto(){ AttributeCode = s.AttributeCode, Id = s.Id, Value = s.Value}; }).ToList(), 
                    Code = location.Code, 
                    Description = location.Description, 
                    Id = location.Id, 
                    LocationTypeCode = location.LocationTypeCode, 
                    Name = location.Name, 
                    ParentLocationId = location.ParentLocationId, 
                    ParentLocation = ConstructLocation(location.ParentLocation)
                };
            }
            else
                return null;
        }
		
		/// <summary>
		/// Adapts the sequence straight into a List&lt;TelcoDto&gt;, which is returned as the
		/// ICollection.
		/// </summary>
		static ICollection<TelcoDto> TelcosToDto(IEnumerable<Telco> telcos)
		{
			var adapter = TypeAdapterFactory.CreateTypeAdapter();
			return adapter.Adapt<List<TelcoDto>>(telcos);
		}

		#endregion
	}
}
