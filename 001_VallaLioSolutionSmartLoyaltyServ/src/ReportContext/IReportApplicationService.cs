/*
 * Declares the report queries; each returns one DTO that holds rows or counts. The filters differ
 * per report: most take a period, many take an optional franchise group or region, and several
 * take a time zone as a string. The counts by branch office and by franchise also take a nullable
 * limit on sales.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext.Report;

namespace VallaLio.Solution.SmartLoyalty.Service.ReportContext
{
    /// <summary>Reports on the registrations (customers and pending cards), sales, points and exchanges of the programme.</summary>
    public interface IReportApplicationService
    {
        /// <summary>
        /// The bounds here are DateTime? and the limit is a nullable int, unlike the numbered
        /// reports, which use DateTimeOffset.
        /// </summary>
        ReportCountCustomerByBranchOfficePlusTotalDto QueryCountCustomerByBranchOffice(Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate, int? limitSale);

        ReportCountCustomerByStatusDto QueryCountCustomerByStatus();

        ReportCountCustomersAndPendingCustomersDto ReportCountCustomersAndPendingCustomers();

        ReportCardsIndicatorDto ReportCardsIndicator();

        /// <summary>
        /// Filters by region instead of by franchise group, and its limit is on pending sales
        /// rather than sales.
        /// </summary>
        ReportCountCustomerByFranchisePlusTotalDto QueryCountCustomerByFranchise(DateTime? sinceDate, DateTime? toDate, int? regionId, int? limitCountPendingSales);

        /// <summary>
        /// Reports 001, 002, 003, 012, 013, 014, 023 and 024 require both dates. The other numbered
        /// reports take nullable dates or no period at all.
        /// </summary>
        Report001 GetReport001(DateTimeOffset sinceDate, DateTimeOffset toDate, int? regionId);

        Report002 GetReport002(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId);

        Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId);

        Report005 GetReport005();

        /// <summary>
        /// Both dates default to null, since default(DateTimeOffset?) is null, so GetReport006()
        /// can be called without a period.
        /// </summary>
        Report006 GetReport006(DateTimeOffset? sinceDate = null, DateTimeOffset? toDate = default(DateTimeOffset?));

        Report007 GetReport007(DateTimeOffset? sinceDate, DateTimeOffset? toDate);

        Report008 GetReport008(DateTimeOffset? sinceDate, DateTimeOffset? toDate);

        Report011 GetReport011(Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate);

        Report012 GetReport012(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId);

        Report013 GetReport013(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId);

        /// <summary>
        /// Reports 014, 016, 018, 024 and 025 take a time zone as a plain string parameter beside
        /// their Guid and int filters.
        /// </summary>
        Report014 GetReport014(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, string timeZoneParam, int? regionId);

        Report015 GetReport015(int? regionId, Guid? franchiseGroupId);

        Report016 GetReport016(Guid? franchiseGroupId, string timeZoneParam);

        Report017 GetReport017(int? regionId, Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate);

        Report018 GetReport018(int? regionId, DateTimeOffset? sinceDate, DateTimeOffset? toDate, Guid? franchiseGroupId, string timeZoneParam);

        Report020 GetReport020();

        Report022 GetReport022();

        Report023 GetReport023(int? regionId, DateTimeOffset sinceDate, DateTimeOffset toDate);

        Report024 GetReport024(int? regionId, Guid? franchiseGroupId, DateTimeOffset sinceDate, DateTimeOffset toDate, string timeZoneParam);

        Report025 GetReport025(Guid? franchiseGroupId, string timeZoneParam);

        /// <summary>
        /// Takes DateTime? bounds like the customer counts do, and returns one ReportResultsDto of
        /// totals rather than rows.
        /// </summary>
        ReportResultsDto GetReportResults(DateTime? sinceDate, DateTime? toDate);

        /// <summary>
        /// Takes no arguments; the returned DTO holds nullable minimum and maximum customer form
        /// dates.
        /// </summary>
        MinAndMaxDateCustomerFormDto GetProgramBeginDate();
    }
}
