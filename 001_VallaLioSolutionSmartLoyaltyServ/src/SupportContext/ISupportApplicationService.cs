/*
 * Declares the support operations of the service: reading calendar entries from a date onward and
 * adding one, listing uid types and telcos, reading and patching orphans, and checking and logging
 * web-service access. Several operations answer with a bool instead of an object, so callers learn
 * the outcome only as true or false.
 */
using System;
using System.Collections.Generic;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CalendarContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;

namespace VallaLio.Solution.SmartLoyalty.Service.SupportContext
{
    public interface ISupportApplicationService
    {
        ICollection<CalendarDto> QueryCalendarSince(DateTime sinceDate);
        ICollection<UidTypeDto> QueryUidType();
        ICollection<TelcoDto> QueryTelco();
        CalendarDto AddCalendar(CalendarDto calendarInfo);
        ICollection<OrphanDto> QueryOphan();
        bool OrphanArticleUpdate();
        OrphanPatchedDto AddOrphanPatched(OrphanPatchedDto orphanPatchedInfo);
        OrphanPatchedDto GetOrphan(Guid franchiseGroupId, int franchiseArticleId);
        bool RegisterAndValidateWebServiceAuth(string userName, string password);
        void RegisterWebServiceAccess(string userName, string clientIp, string request, string hostName);
        bool EnabledLogWebServiceAccess();
    }
}
