/*
 * Declares the support operations that a front end resolves from the container and calls. The
 * example program relies on the Ids these calls return: it uses a location's returned Id as the
 * parent of later locations, and it reads a log entry back by the Id that AddLogg gave.
 */
using System;
using System.Collections.Generic;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.CalendarContext;
using VallaLio.Solution.LoyaltyApplication.Service.LoggContext;

namespace VallaLio.Solution.LoyaltyApplication.Service.SupportContext
{
    /// <summary>Locations, document types, telephone companies, the operation log, the calendar and persons.</summary>
    public interface ISupportApplicationService
    {
        LocationDto AddLocation(LocationDto locationInfo);
        ICollection<LocationDto> QueryChildrenLocation(int? locationId = null, bool sorted = false);
        ICollection<LocationDto> QueryLocation(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);
        LocationDto GetLocation(int locationId);
        /// <summary>
        /// This overload finds a location by its code rather than by its numeric Id.
        /// </summary>
        LocationDto GetLocation(string code);
        ICollection<UidTypeDto> QueryUidType();
        ICollection<TelcoDto> QueryTelco();
        LoggDto AddLogg(LoggAddDto loggInfo);
        CalendarDto AddCalendar(CalendarDto calendarInfo);
        LoggDto GetLogg(int loggId);
        ICollection<LoggDto> QueryLogg(int pageIndex, int pageSize, IEnumerable<SortInfo> sortInfo, FilterInfo filterInfo = null);
        PersonDto GetPerson(Guid id);
        /// <summary>
        /// A person is found either by Guid or by the uidCode and uidSerie pair. GetPersonWithType
        /// takes the same pair and returns a PersonWithTypeDto instead.
        /// </summary>
        PersonDto GetPerson(string uidCode, string uidSerie);
        PersonWithTypeDto GetPersonWithType(string uidCode, string uidSerie);
    }
}
