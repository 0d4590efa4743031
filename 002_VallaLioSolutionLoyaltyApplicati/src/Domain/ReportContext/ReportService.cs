/*
 * Builds the loyalty reports by counting and summing over the data context. Most reports list
 * branch offices through BranchOffices and give each office a row. The figures in a row come from
 * a per-office Count or Sum over a query filtered beforehand, and the totals are then summed from
 * those rows. GetReport001 and GetReport005 instead load dates into memory and group them by day
 * or by month. RegisteredCustomers turns an open-ended range of days into a half-open range of
 * timestamps for the two customer-count queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Service.ReportContext.Report;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ReportContext
{
    /// <summary>
    /// The reports, computed from the stored customers, cards, sales, exchanges and points. A null
    /// franchise group means every group; a period includes both of its ends.
    /// </summary>
    public class ReportService
    {
        private readonly IDataContext _context;

        public ReportService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>The customers registered at each branch office of the group, from the day sinceDate to the day toDate (either open).</summary>
        public IEnumerable<RowByBranchOffice> QueryReportCountCustomerByBranchOffice(Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate)
        {
            // customers stays an IQueryable, and its Count for each office is composed into the
            // projection over the offices.
            var customers = RegisteredCustomers(sinceDate, toDate);
            // An office with no registered customers still gets a row, with Count 0.
            return BranchOffices(franchiseGroupId).Select(b => new RowByBranchOffice
            {
                BranchOfficeId = b.Id,
                BranchOfficeCode = b.Code,
                BranchOfficeName = b.Name,
                Count = customers.Count(c => c.RegisterById == b.Id)
            }).ToList();
        }

        /// <summary>The customers registered at each branch office of every group, from the day sinceDate to the day toDate (either open).</summary>
        public IEnumerable<RowByFranchise> QueryReportCountCustomerByFranchise(DateTime? sinceDate, DateTime? toDate)
        {
            var customers = RegisteredCustomers(sinceDate, toDate);
            // Passing null lists the offices of every group. FranchiseGroupName is null when an
            // office's FranchiseGroup is null.
            return BranchOffices(null).Select(b => new RowByFranchise
            {
                FranchiseGroupId = b.FranchiseGroupId,
                FranchiseGroupName = b.FranchiseGroup != null ? b.FranchiseGroup.Name : null,
                BranchOfficeId = b.Id,
                BranchOfficeCode = b.Code,
                BranchOfficeName = b.Name,
                CountCustomers = customers.Count(c => c.RegisterById == b.Id)
            }).ToList();
        }

        /// <summary>Intake of cards (activated) and coupons (customers' sign-up forms) per day of the period.</summary>
        public Report001 GetReport001(DateTimeOffset sinceDate, DateTimeOffset toDate)
        {
            // The timestamps are fetched first and cut to their Date part in memory, so a card
            // counts on the calendar day of its own stored offset. Both ends of the period are
            // inclusive.
            var cards = _context.Query<Card>().Where(c => c.ActivatedDate >= sinceDate && c.ActivatedDate <= toDate)
                .Select(c => c.ActivatedDate).ToList().Select(d => d.Date).ToList();
            // A null FormDate fails the range test, so .Value is read only for rows that have a
            // date.
            var forms = _context.Query<Customer>().Where(c => c.FormDate >= sinceDate && c.FormDate <= toDate)
                .Select(c => c.FormDate.Value).ToList().Select(d => d.Date).ToList();
            // There are rows only for days with at least one card or form, in ascending order. For
            // example, two cards on the 3rd and a form on the 5th give (3rd: 2, 0) and (5th: 0,
            // 1), with totals 2 and 1.
            var rows = cards.Concat(forms).Distinct().OrderBy(d => d)
                .Select(d => new Report001Row { Date = d, Cards = cards.Count(c => c == d), Forms = forms.Count(f => f == d) }).ToList();
            return new Report001 { Rows = rows, TotalCards = cards.Count, TotalForms = forms.Count };
        }

        /// <summary>Number of intakes: the customers registered at each branch office in the period.</summary>
        public Report002 GetReport002(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            // This counts customers by CreatedDate, not by the FormDate used in GetReport001.
            var customers = _context.Query<Customer>().Where(c => c.CreatedDate >= sinceDate && c.CreatedDate <= toDate);
            var rows = BranchOffices(franchiseGroupId).Select(b => new Report002Row
            {
                FranchiseGroupId = b.FranchiseGroupId,
                FranchiseGroupName = b.FranchiseGroup != null ? b.FranchiseGroup.Name : null,
                BranchOfficeId = b.Id,
                BranchOfficeName = b.Name,
                Customers = customers.Count(c => c.RegisterById == b.Id)
            }).ToList();
            // Total sums the rows, so it covers only the offices listed for the chosen group.
            return new Report002 { Rows = rows, Total = rows.Sum(r => r.Customers) };
        }

        /// <summary>
        /// Number of points: those earned in the sales and spent in the exchanges made at each
        /// branch office in the period and not invalidated.
        /// </summary>
        public Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            // A sale counts only when it has a points log and has no invalidation log. The cast to
            // int? lets Sum give null for an office with no sales, and ?? turns that into 0.
            var sales = _context.Query<Sale>().Where(s => s.SaleDate >= sinceDate && s.SaleDate <= toDate && s.PointsLogId != null && s.InvalidatedPointsLogId == null);
            var exchanges = _context.Query<Exchange>().Where(e => e.ExchangeDate >= sinceDate && e.ExchangeDate <= toDate && e.PointsLogId != null && e.InvalidatedPointsLogId == null);
            // SpentPoints is the negated sum of the exchanges' logged points. For example, entries
            // of -100 and -50 give SpentPoints 150.
            var rows = BranchOffices(franchiseGroupId).Select(b => new Report003Row
            {
                FranchiseGroupId = b.FranchiseGroupId,
                FranchiseGroupName = b.FranchiseGroup != null ? b.FranchiseGroup.Name : null,
                BranchOfficeId = b.Id,
                BranchOfficeName = b.Name,
                EarnedPoints = sales.Where(s => s.BranchOfficeId == b.Id).Sum(s => (int?)s.PointsLog.Points) ?? 0,
                SpentPoints = -(exchanges.Where(e => e.BranchOfficeId == b.Id).Sum(e => (int?)e.PointsLog.Points) ?? 0)
            }).ToList();
            return new Report003 { Rows = rows, TotalEarnedPoints = rows.Sum(r => r.EarnedPoints), TotalSpentPoints = rows.Sum(r => r.SpentPoints) };
        }

        /// <summary>The customers registered at each branch office and the points they hold now.</summary>
        public Report004 GetReport004(Guid? franchiseGroupId)
        {
            // There is no period here, so customers and points are taken over all time.
            var customers = _context.Query<Customer>();
            var pointsLog = _context.Query<CustomerPointsLog>();
            // Points adds up every log entry of the customers registered at the office, including
            // reversing entries from invalidations, wherever those points were earned.
            var rows = BranchOffices(franchiseGroupId).Select(b => new Report004Row
            {
                FranchiseGroupId = b.FranchiseGroupId,
                FranchiseGroupName = b.FranchiseGroup != null ? b.FranchiseGroup.Name : null,
                BranchOfficeId = b.Id,
                BranchOfficeName = b.Name,
                Customers = customers.Count(c => c.RegisterById == b.Id),
                Points = pointsLog.Where(l => l.Customer != null && l.Customer.RegisterById == b.Id).Sum(l => (int?)l.Points) ?? 0
            }).ToList();
            return new Report004 { Rows = rows, TotalCustomers = rows.Sum(r => r.Customers), TotalPoints = rows.Sum(r => r.Points) };
        }

        /// <summary>Intake behaviour: the customers registered in each month, from the first.</summary>
        public Report005 GetReport005()
        {
            // Every CreatedDate is loaded and grouped in memory by the year and month of its own
            // offset. Months with no customers get no row.
            var rows = _context.Query<Customer>().Select(c => c.CreatedDate).ToList()
                .GroupBy(d => new { d.Year, d.Month })
                .OrderBy(g => g.Key.Year).ThenBy(g => g.Key.Month)
                .Select(g => new Report005Row { Year = g.Key.Year, Month = g.Key.Month, Customers = g.Count() }).ToList();
            return new Report005 { Rows = rows, Total = rows.Sum(r => r.Customers) };
        }

        /// <summary>
        /// Offices are ordered by group id and then by code, and this is the row order of every
        /// report built on it.
        /// </summary>
        private IQueryable<BranchOffice> BranchOffices(Guid? franchiseGroupId)
        {
            var query = _context.Query<BranchOffice>();
            if (franchiseGroupId.HasValue)
                query = query.Where(b => b.FranchiseGroupId == franchiseGroupId.Value);
            return query.OrderBy(b => b.FranchiseGroupId).ThenBy(b => b.Code);
        }

        private IQueryable<Customer> RegisteredCustomers(DateTime? sinceDate, DateTime? toDate)
        {
            var query = _context.Query<Customer>();
            if (sinceDate.HasValue)
            {
                // new DateTimeOffset(DateTime) takes its offset from the DateTime's Kind: the
                // local zone for Local or Unspecified, and zero for Utc.
                var since = new DateTimeOffset(sinceDate.Value.Date);
                query = query.Where(c => c.CreatedDate >= since);
            }
            if (toDate.HasValue)
            {
                // The end is the start of the day after toDate, tested with a strict <, so the
                // whole of toDate is included. For example, toDate on the 10th gives until at
                // 00:00 on the 11th.
                var until = new DateTimeOffset(toDate.Value.Date.AddDays(1));
                query = query.Where(c => c.CreatedDate < until);
            }
            return query;
        }
    }
}
