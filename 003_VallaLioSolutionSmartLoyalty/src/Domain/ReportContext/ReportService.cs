/*
 * Builds the loyalty program's reports as LINQ queries over one data context. OfficeIds picks the
 * branch offices for a franchise group and region filter, and that id query is fed into the Sales,
 * Coupons, Exchanges and Cards queries, so the whole filter runs inside them. CountBy and
 * CountByDay group the results into dictionaries, and At reads them back with zero for any missing
 * key, which lets rows for offices or days with no data still show up. OfficeRows adds place data
 * to office rows in memory. Date bounds come either as DateTime days, widened by DayStart and
 * DayEnd, or as DateTimeOffset values, which are used as given or widened to whole days in a
 * serialized time zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Domain.Query;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext.Report;

namespace VallaLio.Solution.SmartLoyalty.Domain.ReportContext
{
    /// <summary>
    /// Reports computed from the stored registrations (customers, and pending cards: cards handed out
    /// and not yet affiliated), coupons (sales not invalidated), points and exchanges. Branch offices
    /// are chosen by franchise group and by region (the region that holds the office's city); a null
    /// filter or bound takes everything, and bounds are inclusive. A time zone (serialized) turns the
    /// bounds into whole local days and dates into local dates.
    /// </summary>
    public class ReportService
    {
        /// <summary>
        /// The only state. Every helper builds its query from this context, so the IQueryable
        /// pieces they return can be nested inside each other.
        /// </summary>
        private readonly IDataContext _context;

        public ReportService(IDataContext context)
        {
            _context = context;
        }

        #region Shared queries

        /// <summary>
        /// Returns a query, not a list, so callers can use it inside Contains. Both filters are
        /// optional. A region matches an office only if the location of the office's address is
        /// linked to that region. For example, region 3 linked to city 10 and address 7 in city 10
        /// selects the offices whose AddressId is 7. An office with no address is left out whenever
        /// a region is given.
        /// </summary>
        private IQueryable<Guid> OfficeIds(Guid? franchiseGroupId, int? regionId)
        {
            var cityIds = _context.Query<RegionLocation>().Where(r => r.RegionId == regionId).Select(r => r.LocationId);
            // The cast to int? makes the element type match the nullable BranchOffice.AddressId,
            // so Contains can compare them.
            var addressIds = _context.Query<Address>().Where(a => cityIds.Contains(a.LocationId)).Select(a => (int?)a.Id);
            return _context.Query<BranchOffice>()
                .Where(o => (franchiseGroupId == null || o.FranchiseGroupId == franchiseGroupId) && (regionId == null || addressIds.Contains(o.AddressId)))
                .Select(o => o.Id);
        }

        /// <summary>
        /// Every sale of the offices between the inclusive bounds, invalidated ones included.
        /// GetReport013 subtracts Coupons from this total to count invalidated sales.
        /// </summary>
        private IQueryable<Sale> Sales(IQueryable<Guid> officeIds, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            return _context.Query<Sale>().Where(s => officeIds.Contains(s.BranchOfficeId)
                && (sinceDate == null || s.SaleDate >= sinceDate) && (toDate == null || s.SaleDate <= toDate));
        }

        /// <summary>
        /// A coupon is a sale whose points log has not been invalidated and whose Id does not match
        /// the Id of a SalePendingAffiliate with an InvalidatedDate.
        /// </summary>
        private IQueryable<Sale> Coupons(IQueryable<Guid> officeIds, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            var invalidatedPendingIds = _context.Query<SalePendingAffiliate>().Where(p => p.InvalidatedDate != null).Select(p => p.Id);
            return Sales(officeIds, sinceDate, toDate).Where(s => s.InvalidatedPointsLogId == null && !invalidatedPendingIds.Contains(s.Id));
        }

        /// <summary>
        /// Exchanges whose points log was invalidated are dropped. The office and inclusive date
        /// filters work the same way as in Sales.
        /// </summary>
        private IQueryable<Exchange> Exchanges(IQueryable<Guid> officeIds, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            return _context.Query<Exchange>().Where(e => e.InvalidatedPointsLogId == null && officeIds.Contains(e.BranchOfficeId)
                && (sinceDate == null || e.ExchangeDate >= sinceDate) && (toDate == null || e.ExchangeDate <= toDate));
        }

        /// <summary>The cards of the offices activated between the bounds.</summary>
        private IQueryable<Card> Cards(IQueryable<Guid> officeIds, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // A null bound leaves that side open. With both bounds null, this returns every card
            // of the offices.
            return _context.Query<Card>().Where(c => officeIds.Contains(c.BranchOfficeId)
                && (sinceDate == null || c.ActivatedDate >= sinceDate) && (toDate == null || c.ActivatedDate <= toDate));
        }

        /// <summary>
        /// Not limited by office. CountRegistrations assigns customers to offices afterwards
        /// through RegisterById.
        /// </summary>
        private IQueryable<Customer> NewCustomers(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            return _context.Query<Customer>().Where(c => (sinceDate == null || c.CreatedDate >= sinceDate) && (toDate == null || c.CreatedDate <= toDate));
        }

        /// <summary>The cards of pending affiliations not yet affiliated, activated between the bounds.</summary>
        private IQueryable<Card> PendingCards(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // A card is pending when its Id matches a CardPendingAffiliate that has no
            // CustomerCardId yet. The result is not limited by office.
            var pendingIds = _context.Query<CardPendingAffiliate>().Where(p => p.CustomerCardId == null).Select(p => p.Id);
            return _context.Query<Card>().Where(c => pendingIds.Contains(c.Id)
                && (sinceDate == null || c.ActivatedDate >= sinceDate) && (toDate == null || c.ActivatedDate <= toDate));
        }

        /// <summary>
        /// The cast to int? lets the sum over these points come back nullable. The callers read a
        /// null sum as zero.
        /// </summary>
        private IQueryable<int?> Points(IQueryable<int?> pointsLogIds)
        {
            return _context.Query<CustomerPointsLog>().Where(l => pointsLogIds.Contains(l.Id)).Select(l => (int?)l.Points);
        }

        /// <summary>
        /// Groups and counts in the query, then builds the dictionary in memory. The grouping makes
        /// each key unique. For example, keys a, b, a give a→2 and b→1.
        /// </summary>
        private static Dictionary<TKey, int> CountBy<TKey>(IQueryable<TKey> keys)
        {
            return keys.GroupBy(k => k).Select(g => new { g.Key, Count = g.Count() }).ToList().ToDictionary(g => g.Key, g => g.Count);
        }

        /// <summary>The dates counted per day, or per month (dated its first day).</summary>
        private static Dictionary<DateTime, int> CountByDay(IQueryable<DateTimeOffset> dates, bool byMonth)
        {
            // Groups by year, month and day instead of by a DateTime, then rebuilds the DateTime
            // after loading. The parts are read from each value without any time-zone conversion.
            // With byMonth, the day is forced to 1, so the 14th and the 28th of a month both count
            // under its 1st.
            return CountBy(dates.Select(d => new { d.Year, d.Month, Day = byMonth ? 1 : d.Day }))
                .ToDictionary(p => new DateTime(p.Key.Year, p.Key.Month, p.Key.Day), p => p.Value);
        }

        /// <summary>
        /// A missing key reads as 0. This is how days, offices or groups that no query counted get
        /// zero instead of throwing.
        /// </summary>
        private static int At<TKey>(Dictionary<TKey, int> counts, TKey key)
        {
            int count;
            return counts.TryGetValue(key, out count) ? count : 0;
        }

        /// <summary>
        /// Midnight of the given date. The offset comes from the DateTime's Kind: the machine's
        /// local offset for local or unspecified values, zero for UTC. For example, 15:30 becomes
        /// 00:00 of the same day.
        /// </summary>
        private static DateTimeOffset? DayStart(DateTime? date)
        {
            return date.HasValue ? new DateTimeOffset(date.Value.Date) : (DateTimeOffset?)null;
        }

        private static DateTimeOffset? DayEnd(DateTime? date)
        {
            // The last tick of the date, 23:59:59.9999999, so an inclusive upper bound covers the
            // whole day.
            return date.HasValue ? new DateTimeOffset(date.Value.Date.AddDays(1).AddTicks(-1)) : (DateTimeOffset?)null;
        }

        /// <summary>
        /// Parses a serialized TimeZoneInfo and keeps only its base offset, so daylight saving is
        /// not applied. A string that cannot be parsed makes the call throw.
        /// </summary>
        private static TimeSpan Offset(string timeZone)
        {
            return TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset;
        }

        private static DateTimeOffset? LocalDayStart(DateTimeOffset? date, TimeSpan offset)
        {
            // Moves the instant to the given offset, then takes midnight of that local date. For
            // example, 03:00 at +00:00 with offset -06:00 is 21:00 of the previous day, so the
            // result is midnight of that previous day at -06:00.
            return date.HasValue ? new DateTimeOffset(date.Value.ToOffset(offset).Date, offset) : (DateTimeOffset?)null;
        }

        private static DateTimeOffset? LocalDayEnd(DateTimeOffset? date, TimeSpan offset)
        {
            // Local midnight plus one day minus one tick: the last instant of the same local day.
            return date.HasValue ? LocalDayStart(date, offset).Value.AddDays(1).AddTicks(-1) : (DateTimeOffset?)null;
        }

        /// <summary>The branch offices with their franchise group and place (city, its state and the city's region).</summary>
        private List<Result035> OfficeRows(IQueryable<Guid> officeIds)
        {
            // The inner join on FranchiseGroup drops any office without a matching group. The left
            // join on Address keeps offices with no address, and their location stays null. Rows
            // come out ordered by office code.
            var rows = (from o in _context.Query<BranchOffice>()
                        join g in _context.Query<FranchiseGroup>() on o.FranchiseGroupId equals g.Id
                        join a in _context.Query<Address>() on o.AddressId equals (int?)a.Id into addresses
                        from a in addresses.DefaultIfEmpty()
                        where officeIds.Contains(o.Id)
                        orderby o.Code
                        select new Result035
                        {
                            BranchOfficeId = o.Id,
                            BranchOfficeCode = o.Code,
                            BranchOfficeName = o.Name,
                            FranchiseGroupId = g.Id,
                            FranchiseCode = g.Code,
                            FranchiseGroupName = g.Name,
                            BranchOfficeLocationId = a == null ? (int?)null : a.LocationId
                        }).ToList();

            // All locations and region links are loaded into memory. Place data is then filled in
            // for each row. A city missing from the locations keeps null place fields.
            var locations = _context.Query<Location>().ToList().ToDictionary(l => l.Id);
            var regions = (from r in _context.Query<RegionLocation>()
                           join g in _context.Query<Region>() on r.RegionId equals g.Id
                           select new { r.LocationId, g.Id, g.Name }).ToList();
            foreach (var row in rows.Where(r => r.BranchOfficeLocationId != null && locations.ContainsKey(r.BranchOfficeLocationId.Value)))
            {
                var city = locations[row.BranchOfficeLocationId.Value];
                // If a city is linked to several regions, the first link returned wins.
                var region = regions.FirstOrDefault(r => r.LocationId == city.Id);
                row.BranchOfficeLocation = city.Name;
                // The state is the city's parent location. Its name stays null when that parent is
                // missing.
                row.BranchOfficeStateId = city.ParentLocationId;
                row.BranchOfficeState = city.ParentLocationId != null && locations.ContainsKey(city.ParentLocationId.Value) ? locations[city.ParentLocationId.Value].Name : null;
                row.BranchOfficeRegionId = region == null ? (int?)null : region.Id;
                row.BranchOfficeRegion = region == null ? null : region.Name;
            }
            return rows;
        }

        /// <summary>Per branch office, its customers and pending cards registered on the days between the dates; *More counts those with more (pending) sales than the limit.</summary>
        private List<Result035> CountRegistrations(IQueryable<Guid> officeIds, DateTime? sinceDate, DateTime? toDate, int? limit)
        {
            // A null limit counts as 0, so the More counts then mean customers or cards with at
            // least one sale.
            int more = limit ?? 0;
            var customers = NewCustomers(DayStart(sinceDate), DayEnd(toDate));
            var cards = PendingCards(DayStart(sinceDate), DayEnd(toDate));
            // Not filtered by office or date. A customer's count covers every sale of that
            // customer without an invalidated points log.
            var sales = _context.Query<Sale>().Where(s => s.InvalidatedPointsLogId == null);
            // Pending sales count while they have no InvalidatedDate.
            var pendingSales = _context.Query<SalePendingAffiliate>().Where(s => s.InvalidatedDate == null);

            // Customers are keyed by RegisterById, which is matched against branch office ids
            // below.
            var countCustomers = CountBy(customers.Select(c => c.RegisterById));
            // For example, with limit 2, a customer with 3 valid sales is counted here, and one
            // with 2 is not.
            var countCustomersMore = CountBy(customers.Where(c => sales.Count(s => s.CustomerId == c.Id) > more).Select(c => c.RegisterById));
            var countCards = CountBy(cards.Select(c => c.BranchOfficeId));
            // Pending sales are linked to the pending card through CardPendingAffiliateId, which
            // is compared with the card's Id, the same Id that PendingCards matches.
            var countCardsMore = CountBy(cards.Where(c => pendingSales.Count(s => s.CardPendingAffiliateId == c.Id) > more).Select(c => c.BranchOfficeId));

            // Every filtered office gets a row, even with nothing registered. The registration
            // counts cover all offices, and looking them up here limits them to the filtered ones.
            var rows = OfficeRows(officeIds);
            foreach (var row in rows)
            {
                row.CountCustomers = At(countCustomers, row.BranchOfficeId);
                row.CountCustomersMore = At(countCustomersMore, row.BranchOfficeId);
                row.CountPendingCards = At(countCards, row.BranchOfficeId);
                row.CountPendingCardsMore = At(countCardsMore, row.BranchOfficeId);
            }
            return rows;
        }

        #endregion

        #region Registrations

        public IEnumerable<Result034> QueryReportCountCustomerByBranchOffice(Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate, int? limitSale)
        {
            // Always filters by the given franchise group, with no region filter.
            return CountRegistrations(OfficeIds(franchiseGroupId, null), sinceDate, toDate, limitSale);
        }

        public IEnumerable<Result035> QueryReportCountCustomerByFranchise(DateTime? sinceDate, DateTime? toDate, int? regionId, int? limitCountPendingSales)
        {
            // Filters by region only, across all franchise groups.
            return CountRegistrations(OfficeIds(null, regionId), sinceDate, toDate, limitCountPendingSales);
        }

        public ReportCountCustomerByStatusDto QueryReportCountCustomerByStatus()
        {
            // No office or date filter. A pending card counts as affiliated once its
            // CustomerCardId is set.
            var pendings = _context.Query<CardPendingAffiliate>();
            return new ReportCountCustomerByStatusDto
            {
                Customers = _context.Query<Customer>().Count(),
                PendingCards = pendings.Count(p => p.CustomerCardId == null),
                AffiliatedPendingCards = pendings.Count(p => p.CustomerCardId != null)
            };
        }

        /// <summary>Per day, the customers and the pending cards registered.</summary>
        public IEnumerable<Result036> QueryReportCountCustomersAndPendingCustomers()
        {
            // Counts over all time. The union of both key sets gives one row per day present on
            // either side, and At fills the other count with zero. For example, customers on day A
            // and cards on days A and B give two rows, with Customer 0 on day B.
            var customers = CountByDay(NewCustomers(null, null).Select(c => c.CreatedDate), false);
            var cards = CountByDay(PendingCards(null, null).Select(c => c.ActivatedDate), false);
            return customers.Keys.Union(cards.Keys).OrderBy(d => d)
                .Select(d => new Result036 { Date = d, Customer = At(customers, d), PendingCard = At(cards, d) }).ToList();
        }

        /// <summary>Per month, the new customers and the new pending cards, the two objectives of the cards indicator.</summary>
        public IEnumerable<Result037> QueryReportCardsIndicator()
        {
            // Each entry pairs an indicator code with its monthly counts. Every month present
            // becomes a row.
            var values = new Dictionary<string, Dictionary<DateTime, int>>
            {
                { CodeConst.CardIndicatorType.Customers.Code, CountByDay(NewCustomers(null, null).Select(c => c.CreatedDate), true) },
                { CodeConst.CardIndicatorType.PendingCards.Code, CountByDay(PendingCards(null, null).Select(c => c.ActivatedDate), true) }
            };
            // Type joins "Cards", the indicator code and the period. The period is formatted as
            // the two-digit month, a dash and the four-digit year.
            return values.SelectMany(v => v.Value.Select(p => new { Objective = v.Key, Period = p.Key, Value = p.Value }))
                .OrderBy(v => v.Period)
                .Select(v => new Result037 { Type = "Cards." + v.Objective + "." + v.Period.ToString("MM-yyyy"), Value = v.Value }).ToList();
        }

        public ReportResultsDto GetReportResults(DateTime? sinceDate, DateTime? toDate)
        {
            // No office filter. Customer and pending-card counts are never office-filtered anyway.
            var allOffices = OfficeIds(null, null);
            // Both bounds are widened to whole days through DayStart and DayEnd.
            var coupons = Coupons(allOffices, DayStart(sinceDate), DayEnd(toDate));
            var exchanges = Exchanges(allOffices, DayStart(sinceDate), DayEnd(toDate));
            // The exchange-log sum is negated, so exchange logs of -30 and -20 give 50 exchanged
            // points.
            return new ReportResultsDto
            {
                Customers = NewCustomers(DayStart(sinceDate), DayEnd(toDate)).Count(),
                PendingCards = PendingCards(DayStart(sinceDate), DayEnd(toDate)).Count(),
                Coupons = coupons.Count(),
                EarnedPoints = Points(coupons.Select(s => s.PointsLogId)).Sum() ?? 0,
                Exchanges = exchanges.Count(),
                ExchangedPoints = -(Points(exchanges.Select(e => e.PointsLogId)).Sum() ?? 0)
            };
        }

        public IEnumerable<Result038> GetProgramBeginDate()
        {
            // Grouping on a constant gets the minimum and maximum in one query. If no customer has
            // a form date there is no group, and the result is an empty list rather than a row of
            // nulls.
            return _context.Query<Customer>().Where(c => c.FormDate != null).GroupBy(c => 1)
                .Select(g => new Result038 { MinDateOfCustomerForm = g.Min(c => c.FormDate), MaxDateOfCustomerForm = g.Max(c => c.FormDate) }).ToList();
        }

        #endregion

        #region Numbered reports

        /// <summary>
        /// The bounds are used exactly as given. Each day present in either count gets a row, and
        /// the missing side is zero.
        /// </summary>
        public Report001 GetReport001(DateTimeOffset sinceDate, DateTimeOffset toDate, int? regionId)
        {
            var officeIds = OfficeIds(null, regionId);
            var cards = CountByDay(Cards(officeIds, sinceDate, toDate).Select(c => c.ActivatedDate), false);
            var coupons = CountByDay(Coupons(officeIds, sinceDate, toDate).Select(s => s.SaleDate), false);
            return new Report001
            {
                Rows = cards.Keys.Union(coupons.Keys).OrderBy(d => d)
                    .Select(d => new Report001Row { Date = d, Cards = At(cards, d), Coupons = At(coupons, d) }).ToList()
            };
        }

        /// <summary>
        /// Only groups with coupons appear. Customers counts distinct non-null customer ids, so
        /// coupons without a customer add to Coupons only.
        /// </summary>
        public Report002 GetReport002(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId)
        {
            return new Report002
            {
                Rows = (from s in Coupons(OfficeIds(franchiseGroupId, regionId), sinceDate, toDate)
                        join o in _context.Query<BranchOffice>() on s.BranchOfficeId equals o.Id
                        join g in _context.Query<FranchiseGroup>() on o.FranchiseGroupId equals g.Id
                        group s by new { g.Id, g.Name } into sales
                        orderby sales.Key.Name
                        select new Report002Row
                        {
                            FranchiseGroupId = sales.Key.Id,
                            FranchiseGroupName = sales.Key.Name,
                            Coupons = sales.Count(),
                            Customers = sales.Where(s => s.CustomerId != null).Select(s => s.CustomerId).Distinct().Count()
                        }).ToList()
            };
        }

        /// <summary>
        /// The inner joins to the points logs drop coupons and exchanges without a log. Exchange
        /// sums are negated to give positive exchanged points.
        /// </summary>
        public Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId)
        {
            var officeIds = OfficeIds(franchiseGroupId, regionId);
            var offices = _context.Query<BranchOffice>();
            var logs = _context.Query<CustomerPointsLog>();
            var earned = (from s in Coupons(officeIds, sinceDate, toDate)
                          join l in logs on s.PointsLogId equals (int?)l.Id
                          join o in offices on s.BranchOfficeId equals o.Id
                          group l.Points by o.FranchiseGroupId into points
                          select new { points.Key, Points = points.Sum() }).ToList().ToDictionary(p => p.Key, p => p.Points);
            var exchanged = (from e in Exchanges(officeIds, sinceDate, toDate)
                             join l in logs on e.PointsLogId equals (int?)l.Id
                             join o in offices on e.BranchOfficeId equals o.Id
                             group l.Points by o.FranchiseGroupId into points
                             select new { points.Key, Points = -points.Sum() }).ToList().ToDictionary(p => p.Key, p => p.Points);
            // All groups are loaded ordered by name and then kept only if they earned or exchanged
            // points. The missing side shows zero.
            return new Report003
            {
                Rows = _context.Query<FranchiseGroup>().OrderBy(g => g.Name).ToList()
                    .Where(g => earned.ContainsKey(g.Id) || exchanged.ContainsKey(g.Id))
                    .Select(g => new Report003Row { FranchiseGroupId = g.Id, FranchiseGroupName = g.Name, EarnedPoints = At(earned, g.Id), ExchangedPoints = At(exchanged, g.Id) }).ToList()
            };
        }

        /// <summary>
        /// For each customer, counts sales without an invalidated points log, with no office or
        /// date filter. It then counts how many customers share each total. For example, customers
        /// with 0, 2 and 2 sales give rows (0, 1) and (2, 2).
        /// </summary>
        public Report005 GetReport005()
        {
            var coupons = _context.Query<Sale>().Where(s => s.InvalidatedPointsLogId == null);
            var customers = CountBy(_context.Query<Customer>().Select(c => coupons.Count(s => s.CustomerId == c.Id)));
            return new Report005 { Rows = customers.OrderBy(p => p.Key).Select(p => new Report005Row { Coupons = p.Key, Customers = p.Value }).ToList() };
        }

        public Report006 GetReport006(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Groups coupons by the year and month of the sale date as stored. The distinct count
            // of non-null customers gives each month's customers.
            var months = (from s in Coupons(OfficeIds(null, null), sinceDate, toDate)
                          group s by new { s.SaleDate.Year, s.SaleDate.Month } into sales
                          select new
                          {
                              sales.Key.Year,
                              sales.Key.Month,
                              Coupons = sales.Count(),
                              Customers = sales.Where(s => s.CustomerId != null).Select(s => s.CustomerId).Distinct().Count()
                          }).ToList();
            // Average is coupons per customer rounded to 2 places: 7 coupons and 3 customers give
            // 2.33. A month whose coupons all lack a customer gets 0 instead of dividing by zero.
            return new Report006
            {
                Rows = months.OrderBy(m => m.Year).ThenBy(m => m.Month).Select(m => new Report006Row
                {
                    Year = m.Year,
                    Month = m.Month,
                    Coupons = m.Coupons,
                    Customers = m.Customers,
                    Average = m.Customers == 0 ? 0 : Math.Round((decimal)m.Coupons / m.Customers, 2)
                }).ToList()
            };
        }

        public Report007 GetReport007(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Notifications between the inclusive bounds, with no office filter. Rows are counted
            // per type code and sorted by it.
            var notifications = _context.Query<CustomerNotification>()
                .Where(n => (sinceDate == null || n.NotificationDate >= sinceDate) && (toDate == null || n.NotificationDate <= toDate));
            return new Report007
            {
                Rows = CountBy(notifications.Select(n => n.NotificationTypeCode)).OrderBy(p => p.Key)
                    .Select(p => new Report007Row { NotificationTypeCode = p.Key, Count = p.Value }).ToList()
            };
        }

        public Report008 GetReport008(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Starting from the customers created before the lower bound makes TotalCustomers a
            // running total since the beginning. With no lower bound it starts at 0.
            int total = sinceDate == null ? 0 : _context.Query<Customer>().Count(c => c.CreatedDate < sinceDate);
            var rows = new List<Report008Row>();
            // Months are processed in order. A month with no new customers gets no row. For
            // example, 100 earlier customers and months of 5 and 8 give totals 105 and 113.
            foreach (var month in CountByDay(NewCustomers(sinceDate, toDate).Select(c => c.CreatedDate), true).OrderBy(p => p.Key))
            {
                total += month.Value;
                rows.Add(new Report008Row { Year = month.Key.Year, Month = month.Key.Month, Customers = month.Value, TotalCustomers = total });
            }
            return new Report008 { Rows = rows };
        }

        public Report011 GetReport011(Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Filters by franchise group only. Offices with no coupons have no row.
            return new Report011 { Rows = CouponsByOffice(Coupons(OfficeIds(franchiseGroupId, null), sinceDate, toDate)).OrderBy(r => r.BranchOfficeCode).ToList() };
        }

        private List<Report011Row> CouponsByOffice(IQueryable<Sale> coupons)
        {
            // Groups coupons by office, loads the result, and keeps offices without coupons out.
            return (from s in coupons
                    join o in _context.Query<BranchOffice>() on s.BranchOfficeId equals o.Id
                    group s by new { o.Id, o.Code, o.Name } into sales
                    select new Report011Row { BranchOfficeId = sales.Key.Id, BranchOfficeCode = sales.Key.Code, BranchOfficeName = sales.Key.Name, Coupons = sales.Count() }).ToList();
        }

        public Report012 GetReport012(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId)
        {
            var officeIds = OfficeIds(franchiseGroupId, regionId);
            // Coupon counts per office. Offices missing here are dropped before grouping, so the
            // coupons lookup below always finds its key.
            var coupons = CountBy(Coupons(officeIds, sinceDate, toDate).Select(s => s.BranchOfficeId));
            return new Report012
            {
                Rows = OfficeRows(officeIds).Where(o => coupons.ContainsKey(o.BranchOfficeId))
                    .GroupBy(o => new { o.BranchOfficeRegionId, o.BranchOfficeRegion })
                    .OrderBy(g => g.Key.BranchOfficeRegion)
                    .Select(g => new Report012Row { RegionId = g.Key.BranchOfficeRegionId, RegionName = g.Key.BranchOfficeRegion, Coupons = g.Sum(o => coupons[o.BranchOfficeId]) }).ToList()
            };
        }

        public Report013 GetReport013(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            var officeIds = OfficeIds(franchiseGroupId, null);
            // Pending cards: the ones whose CardPendingAffiliate has no customer card yet.
            var pendingIds = _context.Query<CardPendingAffiliate>().Where(p => p.CustomerCardId == null).Select(p => p.Id);
            var cards = Cards(officeIds, sinceDate, toDate);
            var sales = Sales(officeIds, sinceDate, toDate);
            var coupons = Coupons(officeIds, sinceDate, toDate);
            // The card states are taken among the cards activated in range. A deactivated card
            // counts as Deactivated whether or not it is pending. Coupons are split by whether
            // they have a customer. Invalidated is all sales minus coupons, so 10 sales and 7
            // coupons give 3.
            return new Report013
            {
                Rows = new List<Report013Row>
                {
                    new Report013Row { Item = "Cards", State = "Active", Count = cards.Count(c => c.DeactivatedDate == null && !pendingIds.Contains(c.Id)) },
                    new Report013Row { Item = "Cards", State = "Deactivated", Count = cards.Count(c => c.DeactivatedDate != null) },
                    new Report013Row { Item = "Cards", State = "Pending", Count = cards.Count(c => c.DeactivatedDate == null && pendingIds.Contains(c.Id)) },
                    new Report013Row { Item = "Coupons", State = "Valid", Count = coupons.Count(s => s.CustomerId != null) },
                    new Report013Row { Item = "Coupons", State = "Pending", Count = coupons.Count(s => s.CustomerId == null) },
                    new Report013Row { Item = "Coupons", State = "Invalidated", Count = sales.Count() - coupons.Count() }
                }
            };
        }

        public Report014 GetReport014(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, string timeZoneParam, int? regionId)
        {
            // The bounds are widened to whole days in the given zone's base offset.
            var offset = Offset(timeZoneParam);
            // Sorted by coupons, most first, with ties broken by office code. Position is the
            // 1-based index, so tied offices still get different positions.
            var offices = CouponsByOffice(Coupons(OfficeIds(franchiseGroupId, regionId), LocalDayStart(sinceDate, offset), LocalDayEnd(toDate, offset)))
                .OrderByDescending(r => r.Coupons).ThenBy(r => r.BranchOfficeCode).ToList();
            return new Report014
            {
                Rows = offices.Select((r, i) => new Report014Row
                {
                    Position = i + 1,
                    BranchOfficeId = r.BranchOfficeId,
                    BranchOfficeCode = r.BranchOfficeCode,
                    BranchOfficeName = r.BranchOfficeName,
                    Coupons = r.Coupons
                }).ToList()
            };
        }

        public Report015 GetReport015(int? regionId, Guid? franchiseGroupId)
        {
            // All activation dates are counted, with no date filter. Each month adds to the
            // running TotalCards, starting from zero.
            var officeIds = OfficeIds(franchiseGroupId, regionId);
            int total = 0;
            var rows = new List<Report015Row>();
            foreach (var month in CountByDay(Cards(officeIds, null, null).Select(c => c.ActivatedDate), true).OrderBy(p => p.Key))
            {
                total += month.Value;
                rows.Add(new Report015Row { Year = month.Key.Year, Month = month.Key.Month, Cards = month.Value, TotalCards = total });
            }
            return new Report015 { Rows = rows };
        }

        /// <summary>The customers with a form, each with its registering office and the local days from the form to the registration.</summary>
        private List<Report025Row> ResponseDays(Guid? franchiseGroupId, string timeZoneParam)
        {
            // Customers whose RegisterById matches no office are dropped by the join. Only
            // customers with a form date and a filtered office are kept.
            var offset = Offset(timeZoneParam);
            var officeIds = OfficeIds(franchiseGroupId, null);
            return (from c in _context.Query<Customer>()
                    join o in _context.Query<BranchOffice>() on c.RegisterById equals o.Id
                    where c.FormDate != null && officeIds.Contains(o.Id)
                    select new { o.Code, o.Name, c.FormDate, c.CreatedDate }).ToList()
                .Select(c => new Report025Row
                {
                    BranchOfficeCode = c.Code,
                    BranchOfficeName = c.Name,
                    Days = (c.CreatedDate.ToOffset(offset).Date - c.FormDate.Value.ToOffset(offset).Date).Days
                }).ToList();
        }

        public Report016 GetReport016(Guid? franchiseGroupId, string timeZoneParam)
        {
            return new Report016
            {
                Rows = ResponseDays(franchiseGroupId, timeZoneParam).GroupBy(r => new { r.BranchOfficeCode, r.BranchOfficeName }).OrderBy(g => g.Key.BranchOfficeCode)
                    .Select(g => new Report016Row { BranchOfficeCode = g.Key.BranchOfficeCode, BranchOfficeName = g.Key.BranchOfficeName, AverageDays = g.Average(r => r.Days) }).ToList()
            };
        }

        public Report025 GetReport025(Guid? franchiseGroupId, string timeZoneParam)
        {
            return new Report025
            {
                Rows = ResponseDays(franchiseGroupId, timeZoneParam).GroupBy(r => new { r.BranchOfficeCode, r.BranchOfficeName, r.Days })
                    .OrderBy(g => g.Key.BranchOfficeCode).ThenBy(g => g.Key.Days)
                    .Select(g => new Report025Row { BranchOfficeCode = g.Key.BranchOfficeCode, BranchOfficeName = g.Key.BranchOfficeName, Days = g.Key.Days, Customers = g.Count() }).ToList()
            };
        }

        public Report017 GetReport017(int? regionId, Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            var officeIds = OfficeIds(franchiseGroupId, regionId);
            // The server's local date. Only cards already expired before it are listed.
            DateTime today = DateTime.Today;
            // The bounds keep the calendar date in their own offset and are compared with ValidTo
            // inclusively.
            DateTime? since = sinceDate.HasValue ? sinceDate.Value.Date : (DateTime?)null;
            DateTime? to = toDate.HasValue ? toDate.Value.Date : (DateTime?)null;
            return new Report017
            {
                Rows = (from c in _context.Query<Card>()
                        join o in _context.Query<BranchOffice>() on c.BranchOfficeId equals o.Id
                        where officeIds.Contains(o.Id) && c.ValidTo < today && (since == null || c.ValidTo >= since) && (to == null || c.ValidTo <= to)
                        orderby c.ValidTo, c.Number
                        select new Report017Row { BranchOfficeCode = o.Code, Number = c.Number, ValidTo = c.ValidTo.Value }).ToList()
            };
        }

        public Report018 GetReport018(int? regionId, DateTimeOffset? sinceDate, DateTimeOffset? toDate, Guid? franchiseGroupId, string timeZoneParam)
        {
            var offset = Offset(timeZoneParam);
            // The bounds become whole local days. The rows are loaded, and grouping happens in
            // memory, so each exchange can be moved to the local offset first.
            var exchanges = (from e in Exchanges(OfficeIds(franchiseGroupId, regionId), LocalDayStart(sinceDate, offset), LocalDayEnd(toDate, offset))
                             join o in _context.Query<BranchOffice>() on e.BranchOfficeId equals o.Id
                             join l in _context.Query<CustomerPointsLog>() on e.PointsLogId equals (int?)l.Id
                             select new { e.ExchangeDate, o.Code, l.Points }).ToList();
            return new Report018
            {
                Rows = exchanges.GroupBy(e => new { e.ExchangeDate.ToOffset(offset).Date, e.Code }).OrderBy(g => g.Key.Date).ThenBy(g => g.Key.Code)
                    .Select(g => new Report018Row { Date = g.Key.Date, BranchOfficeCode = g.Key.Code, Exchanges = g.Count(), Points = -g.Sum(e => e.Points) }).ToList()
            };
        }

        public Report020 GetReport020()
        {
            // The server's local date. An option is listed if it is activated and today falls
            // between its validity dates, both ends included.
            DateTime today = DateTime.Today;
            return new Report020
            {
                Rows = _context.Query<ExchangeOption>().Where(o => o.ActivatedDate != null && o.ValidSinceDate <= today && o.ValidToDate >= today)
                    .OrderBy(o => o.Points).ThenBy(o => o.Name)
                    .Select(o => new Report020Row { ExchangeOptionId = o.Id, Name = o.Name, Points = o.Points, Price = o.Price }).ToList()
            };
        }

        public Report022 GetReport022()
        {
            // Promotions use the same rule as exchange options: activated, and valid on the
            // server's local date with both ends included.
            DateTime today = DateTime.Today;
            return new Report022
            {
                Rows = _context.Query<Promotion>().Where(p => p.ActivatedDate != null && p.ValidSinceDate <= today && p.ValidToDate >= today)
                    .OrderBy(p => p.Name).ToList()
                    .Select(p => new Report022Row
                    {
                        PromotionId = p.Id,
                        Name = p.Name,
                        Price = p.Price,
                        Points = p.Points,
                        PointsPerPeso = p.Price == 0 ? 0 : Math.Round(p.Points / p.Price, 2)
                    }).ToList()
            };
        }

        /// <summary>
        /// The bounds are used as given. Exchange details are summed per year and month of the
        /// exchange date and per article, ordered by year, month and article name.
        /// </summary>
        public Report023 GetReport023(int? regionId, DateTimeOffset sinceDate, DateTimeOffset toDate)
        {
            return new Report023
            {
                Rows = (from d in _context.Query<ExchangeDetail>()
                        join e in Exchanges(OfficeIds(null, regionId), sinceDate, toDate) on d.ExchangeId equals e.Id
                        join a in _context.Query<Article>() on d.ArticleId equals a.Id
                        group d by new { e.ExchangeDate.Year, e.ExchangeDate.Month, a.Id, a.Name } into details
                        orderby details.Key.Year, details.Key.Month, details.Key.Name
                        select new Report023Row
                        {
                            Year = details.Key.Year,
                            Month = details.Key.Month,
                            ArticleId = details.Key.Id,
                            ArticleName = details.Key.Name,
                            Amount = details.Sum(d => d.Amount)
                        }).ToList()
            };
        }

        public Report024 GetReport024(int? regionId, Guid? franchiseGroupId, DateTimeOffset sinceDate, DateTimeOffset toDate, string timeZoneParam)
        {
            // The bounds are widened to whole days in the zone's base offset before they filter
            // the exchanges.
            var offset = Offset(timeZoneParam);
            return new Report024
            {
                Rows = (from x in _context.Query<ExchangeExchangeOption>()
                        join e in Exchanges(OfficeIds(franchiseGroupId, regionId), LocalDayStart(sinceDate, offset), LocalDayEnd(toDate, offset)) on x.ExchangeId equals e.Id
                        join o in _context.Query<ExchangeOption>() on x.ExchangeOptionId equals o.Id
                        group x by new { o.Id, o.Name, o.Points, o.Price } into options
                        orderby options.Key.Name
                        select new Report024Row
                        {
                            ExchangeOptionId = options.Key.Id,
                            Name = options.Key.Name,
                            Points = options.Key.Points,
                            Price = options.Key.Price,
                            Exchanges = options.Count()
                        }).ToList()
            };
        }

        #endregion
    }
}
