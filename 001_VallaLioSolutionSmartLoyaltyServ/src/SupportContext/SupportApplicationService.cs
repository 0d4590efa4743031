/*
 * Exposes support operations (calendar dates, telcos, uid types, orphan articles, web service
 * credentials and access logging) by creating a new domain service over the shared SmartLoyaltyCtx
 * data context for each call and returning its results, mapped to DTOs where needed. The three
 * properties must be set before any method runs. QueryCalendarSince is the only method that
 * catches an exception; every other method lets exceptions from its service reach the caller
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CalendarContext;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Domain.SupportContext;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CalendarContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;
using System.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.SupportContext
{
    internal class SupportApplicationService : ISupportApplicationService
    {
        /// <summary>
        /// Data context handed to every CalendarService, PhoneService, SaleService and
        /// SupportService created here, so all of them work against the same context.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }
        public IUserManagementApplicationService UserManagementSvc { get; set; }
        public IFranchiseApplicationService FranchiseAuthSvc { get; set; }

        public ICollection<CalendarDto> QueryCalendarSince(DateTime sinceDate)
        {
            try
            {
                var svc = new CalendarService(this.SmartLoyaltyCtx);
                // ToList runs the query inside the try block, so a DataException raised while rows
                // are being read is still caught and translated.
                return (from r in svc.QueryCalendarSince(sinceDate)
                        select CalendarAdapter.AdaptToCalendarDto(r)).ToList();
            }
            catch (DataException ex)
            {
                // The caller gets only the FailedConnectDatabase message and code; the caught
                // DataException is not passed on.
                throw new DistributedServiceException(SmartLoyalty.Code.BusinessRulesCode.FailedConnectDatabase.Message,
                                                   BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }
        
        public ICollection<Business.Membership.Service.BaseDto.UidTypeDto> QueryUidType()
        {
            // Delegates to the membership service with no mapping, so its DTO type is returned as
            // is.
            return this.UserManagementSvc.QueryUidType();
        }
        
        public ICollection<TelcoDto> QueryTelco()
        {
            var svc = new PhoneService(this.SmartLoyaltyCtx);
            return (from r in svc.QueryTelco()
                    select PhoneAdapter.AdaptToTelcoDto(r)).ToList();
        }
        
        public CalendarDto AddCalendar(CalendarDto calendarInfo)
        {
            var svc = new CalendarService(this.SmartLoyaltyCtx);
            var calendar = svc.AddCalendar(calendarInfo);
            // The stored entity is copied into a new DTO, and .Date drops the time part, so a
            // stored value of 14:30 comes back as midnight of the same day.
            return new CalendarDto
            {
                Id = calendar.Id,
                CalendarDate = calendar.CalendarDate.Date,
                CalendarDateType = calendar.CalendarDateType
            };
        }
        
        public ICollection<OrphanDto> QueryOphan()
        {
            var svc = new SaleService(this.SmartLoyaltyCtx);
            // ToArray reads all rows at once, and the resulting array serves as the ICollection.
            return svc.QueryOphan().ToArray();
        }
        
        public bool OrphanArticleUpdate()
        {
            var svc = new SaleService(this.SmartLoyaltyCtx);
            return svc.OrphanArticleUpdate();
        }
        
        public OrphanPatchedDto AddOrphanPatched(OrphanPatchedDto orphanPatchedInfo)
        {
            var svc = new SaleService(this.SmartLoyaltyCtx);
            return svc.AddOrphanPatched(orphanPatchedInfo);
        }

        public OrphanPatchedDto GetOrphan(Guid franchiseGroupId, int franchiseArticleId)
        {
            var svc = new SaleService(this.SmartLoyaltyCtx);
            return svc.GetOrphan(franchiseGroupId, franchiseArticleId);
        }  
              
        public bool RegisterAndValidateWebServiceAuth(string userName, string password)
        {
            var svc = new SupportService(this.SmartLoyaltyCtx);
            return svc.RegisterAndValidateWebServiceAuth(userName, password);

        }
        
        public void RegisterWebServiceAccess(string userName, string clientIp, string request, string hostName)
        {
            var svc = new SupportService(this.SmartLoyaltyCtx);
            svc.RegisterWebServiceAccess(userName, clientIp, request, hostName);
        }

        public bool EnabledLogWebServiceAccess()
        {
            var svc = new SupportService(this.SmartLoyaltyCtx);
            // Passes a fixed false argument to the service and returns its answer.
            return svc.EnabledLogWebServiceAccess(false);
        }
    }
}
