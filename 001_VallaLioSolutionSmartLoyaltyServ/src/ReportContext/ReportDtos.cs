/*
 * Carries the results of the registration and card reports. Two wrappers pair a list of
 * per-branch-office rows with totals: the one by branch office holds a single Total. The one by
 * franchise adds pending-card totals and a list of TotalByFranchiseDto grouped by region, state,
 * location and franchise group. The other DTOs hold counts by state, daily counts of customers and
 * pending cards, monthly card indicators, period results and a range of customer form dates.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.ReportContext
{
    public class ReportCountCustomerByBranchOfficePlusTotalDto
    {
        public ICollection<ReportCountCustomerByBranchOfficeDto> CustomerByBranchOfficeList { get; set; }
        /// <summary>
        /// Total is a field of its own rather than computed from the list, and nothing in this type
        /// ties it to the rows' Count values.
        /// </summary>
        public int Total { get; set; }
    }

    /// <summary>New customers and pending cards of a branch office; the *More counts are those with more sales than the limit.</summary>
    public class ReportCountCustomerByBranchOfficeDto
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Count { get; set; }
        public int CountMore { get; set; }
        public int CountPendingCards { get; set; }
        public int CountPendingCardsMore { get; set; }
    }

    /// <summary>Registrations by state: customers, pending cards not yet affiliated, and pending cards already affiliated.</summary>
    public class ReportCountCustomerByStatusDto
    {
        public int Customers { get; set; }
        public int PendingCards { get; set; }
        public int AffiliatedPendingCards { get; set; }
    }

    public class ReportCountCustomersAndPendingCustomersDto
    {
        public ICollection<CountCustomersAndPendingCustomersDto> CustomerCounts { get; set; }
    }

    public class CountCustomersAndPendingCustomersDto
    {
        /// <summary>
        /// One day of the series: the customers and the pending cards counted for that date.
        /// </summary>
        public DateTime Date { get; set; }
        public int Customer { get; set; }
        public int PendingCard { get; set; }
    }

    public class ReportCardsIndicatorDto
    {
        public ICollection<CardsIndicatorDto> Indicators { get; set; }
    }

    public class CardsIndicatorDto
    {
        /// <summary>
        /// Period keeps the date as a DateTime, while PeriodMonth, PeriodYear and Objective are
        /// strings, so they carry text for display rather than numbers to compute with; only Value
        /// is numeric.
        /// </summary>
        public DateTime Period { get; set; }
        public string PeriodMonth { get; set; }
        public string PeriodYear { get; set; }
        public string Objective { get; set; }
        public int Value { get; set; }
    }

    public class ReportCountCustomerByFranchisePlusTotalDto
    {
        /// <summary>
        /// The rows give per-branch-office detail, while the scalar totals and the
        /// CustomerTotalByFranchise list give the aggregates. The wrapper keeps both, so a caller
        /// need not sum the rows.
        /// </summary>
        public ICollection<ReportCountCustomerByFranchiseDto> CustomerByFranchiseList { get; set; }
        public int Total { get; set; }
        public int TotPendingCards { get; set; }
        public int TotPendingCardsMore { get; set; }
        public ICollection<TotalByFranchiseDto> CustomerTotalByFranchise { get; set; }
    }

    public class ReportCountCustomerByFranchiseDto
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int CountCustomers { get; set; }
        public int CountCustomersMore { get; set; }
        public int CountPendingCards { get; set; }
        public int CountPendingCardsMore { get; set; }
        public string FranchiseCode { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        /// <summary>
        /// Region, state and location come as nullable id and name pairs, so a branch office
        /// without a region, state or location can still be a row.
        /// </summary>
        public int? BranchOfficeRegionId { get; set; }
        public string BranchOfficeRegion { get; set; }
        public int? BranchOfficeStateId { get; set; }
        public string BranchOfficeState { get; set; }
        public int? BranchOfficeLocationId { get; set; }
        public string BranchOfficeLocation { get; set; }
    }

    public class TotalByFranchiseDto
    {
        /// <summary>
        /// Unlike the row DTO, these ids are non-nullable ints, so a total cannot mark an absent
        /// region, state or location with null.
        /// </summary>
        public int RegionId { get; set; }
        public int TotalRegions { get; set; }
        public int StateId { get; set; }
        public int TotalStates { get; set; }
        public int LocationId { get; set; }
        public int TotalLocations { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public int Total { get; set; }
        public int TotPendingCards { get; set; }
        public int TotPendingCardsMore { get; set; }
        /// <summary>
        /// Counts kept per grouping: TotCards, TotalByFranchiseGroup and the Total* fields for
        /// regions, states and locations sit beside the pending-card totals of the same grouping.
        /// </summary>
        public int TotCards { get; set; }
        public int TotalByFranchiseGroup { get; set; }
    }

    /// <summary>The programme's results over a period.</summary>
    public class ReportResultsDto
    {
        /// <summary>
        /// Customer, pending card, coupon and exchange fields are counts, while EarnedPoints and
        /// ExchangedPoints are sums of points, all as int.
        /// </summary>
        public int Customers { get; set; }
        public int PendingCards { get; set; }
        public int Coupons { get; set; }
        public int EarnedPoints { get; set; }
        public int Exchanges { get; set; }
        public int ExchangedPoints { get; set; }
    }

    public class MinAndMaxDateCustomerFormDto
    {
        /// <summary>
        /// Both bounds are nullable DateTimeOffset, so either can be absent.
        /// </summary>
        public DateTimeOffset? MinDateOfCustomerForm { get; set; }
        public DateTimeOffset? MaxDateOfCustomerForm { get; set; }
    }
}
