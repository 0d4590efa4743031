/*
 * Declares the report signatures: the two customer counts take nullable DateTime bounds, while the
 * numbered reports take DateTimeOffset bounds; reports 002 and 003 add an optional franchise
 * group, 004 takes only that group, and 005 takes nothing.
 */
using System;
using VallaLio.Solution.LoyaltyApplication.Service.ReportContext.Report;

namespace VallaLio.Solution.LoyaltyApplication.Service.ReportContext
{
    /// <summary>The back office's reports: customer counts and the numbered reports.</summary>
    public interface IReportApplicationService
    {
        ReportCountCustomerByBranchOfficePlusTotalDto QueryCountCustomerByBranchOffice(Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate);
        ReportCountCustomerByFranchisePlusTotalDto QueryCountCustomerByFranchise(DateTime? sinceDate, DateTime? toDate);
        Report001 GetReport001(DateTimeOffset sinceDate, DateTimeOffset toDate);
        Report002 GetReport002(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId);
        Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId);
        Report004 GetReport004(Guid? franchiseGroupId);
        Report005 GetReport005();
    }
}
