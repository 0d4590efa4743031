/*
 * Checks the report service's summary and numbered reports against one March 2001 data set that is
 * written straight through the data context. The set is built the first time the class is
 * constructed and kept in a static field, so all tests read the same rows. Global counts are read
 * before seeding and kept, because other tests add their own customers and cards to the same
 * store. Assertions isolate the seeded rows by franchise group, region, notification code or the
 * year 2001. The expected numbers come from tracing the seeded sales, cards and exchanges through
 * each report's period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    /// <summary>
    /// One data set in March 2001 (no other test uses that year): franchise group G with office 1 (in a
    /// city of region R) and office 2 (no address); customers c1, c2 of office 1 on 10 and 11 March,
    /// c3 of office 2 in April; a pending card of office 2 with a pending sale; sales of 10, 20 (c1) and
    /// 5 (c2) points and one invalidated; an exchange of 15 points on 11 March.
    /// </summary>
    [Collection("Start")]
    public class ReportJobsTests
    {
        /// <summary>
        /// Noon UTC on 10 March 2001; every seeded date is an offset from it, so AddDays(1) means
        /// 11 March and AddDays(31) means 10 April.
        /// </summary>
        private static readonly DateTimeOffset Day = new DateTimeOffset(2001, 3, 10, 12, 0, 0, TimeSpan.Zero);
        /// <summary>
        /// Serialized UTC zone passed to the reports that take a time zone, so their day boundaries
        /// fall at UTC midnight.
        /// </summary>
        private static readonly string Utc = TimeZoneInfo.Utc.ToSerializedString();
        /// <summary>
        /// xUnit builds a new instance for each test, so the seed lives in the static _data, and
        /// Lock keeps two constructors from both seeding it.
        /// </summary>
        private static readonly object Lock = new object();
        private static Data _data;

        private readonly IReportApplicationService _reports;
        private readonly IDataContext _ctx;
        private readonly Data _d;

        /// <summary>
        /// Holds the ids and entities the assertions compare against, plus the global counts read
        /// just before seeding.
        /// </summary>
        private class Data
        {
            public string Tag;
            public Guid Group;
            public int Region;
            public BranchOffice Office1, Office2;
            public ExchangeOption Option;
            public Article Article;
            public int CustomersBefore, PendingCardsBefore;
        }

        public ReportJobsTests(StartFixture start)
        {
            _reports = start.Resolve<IReportApplicationService>();
            lock (Lock)
            {
                // The context is resolved by the registration name SmartLoyaltyStart.ContextName,
                // the same store the report service reads.
                _ctx = start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
                // Seeds only while _data is still null; later instances reuse the stored set.
                _d = _data ?? (_data = Seed(_ctx));
            }
        }

        private Data Seed(IDataContext ctx)
        {
            // Read before anything is added, so CustomersBefore and PendingCardsBefore exclude
            // this set.
            var status = _reports.QueryCountCustomerByStatus();
            var d = new Data { Tag = StartFixture.NewCode("R"), CustomersBefore = status.Customers, PendingCardsBefore = status.PendingCards };
            var group = new FranchiseGroup { Code = d.Tag, Name = d.Tag };
            // The city's parent location, tag + "S", is what the franchise report returns as the
            // office's state.
            var city = new Location { Name = d.Tag + "C", ParentLocation = new Location { Name = d.Tag + "S" } };
            d.Office1 = new BranchOffice { Code = d.Tag + "1", Name = "One", FranchiseGroup = group, Address = new Address { Location = city } };
            d.Office2 = new BranchOffice { Code = d.Tag + "2", Name = "Two", FranchiseGroup = group };
            ctx.Add(d.Office1);
            ctx.Add(d.Office2);
            // This save persists the offices together with their group and location tree, so
            // city.Id is assigned before the RegionLocation below refers to it by id.
            ctx.SaveChanges();
            var region = new Region { Code = d.Tag, Name = d.Tag + "R", RegionLocations = new List<RegionLocation> { new RegionLocation { LocationId = city.Id } } };
            ctx.Add(region);

            // c1 is created on 10 March with a form date of 8 March, which is the earliest form
            // date that GetProgramBeginDate is expected to return; c2 is created on 11 March and
            // c3 on 10 April with no form date.
            Customer c1 = NewCustomer(ctx, d, "1", d.Office1, Day, Day.AddDays(-2));
            Customer c2 = NewCustomer(ctx, d, "2", d.Office1, Day.AddDays(1), Day);
            NewCustomer(ctx, d, "3", d.Office2, Day.AddDays(31), null);
            // Only c1 gets a card, activated on 10 March, which accounts for the single card in
            // reports 001 and 015.
            ctx.Add(new CustomerCard { Customer = c1, Card = new Card { Number = d.Tag + "-1", BranchOffice = d.Office1, ActivatedDate = Day } });
            var pending = new CardPendingAffiliate
            {
                CustomerUidCode = "DNI", CustomerUidSerie = d.Tag + "P",
                Card = new Card { Number = d.Tag + "-P", BranchOffice = d.Office2, ActivatedDate = Day, ValidTo = new DateTime(2001, 12, 31) }
            };
            ctx.Add(pending);
            // A sale of the pending card at office 2: the reports count it as a coupon, but its 7
            // points are not part of the earned points.
            ctx.Add(new Sale { SaleDate = Day, BranchOffice = d.Office2, SalePendingAffiliate = new SalePendingAffiliate { CardPendingAffiliate = pending, Points = 7 } });
            NewSale(ctx, c1, d.Office1, Day, 10);
            NewSale(ctx, c1, d.Office1, Day, 20);
            NewSale(ctx, c2, d.Office1, Day.AddDays(1), 5);
            // The fourth sale's 8 points are cancelled by a negative log attached as
            // InvalidatedPointsLog; the reports are expected to leave this sale out, so the
            // coupons are 10, 20, 5 and the pending sale.
            NewSale(ctx, c2, d.Office1, Day.AddDays(1), 8).InvalidatedPointsLog = new CustomerPointsLog { Customer = c2, Points = -8, LogDate = Day.AddDays(1) };
            ctx.Add(new CustomerNotification { Customer = c1, NotificationTypeCode = d.Tag, NotificationDate = Day });

            d.Article = new Article { Name = d.Tag };
            // Unlike the 2001 activity dates, the validity window is set around today's date.
            d.Option = new ExchangeOption { Name = d.Tag, Points = 15, Price = 3, ActivatedDate = Day, ValidSinceDate = DateTime.Today.AddDays(-1), ValidToDate = DateTime.Today.AddDays(1) };
            // The line is given an id of its own because the exchange and its detail both refer to
            // the same line object.
            var line = new ExchangeExchangeOption { Id = Guid.NewGuid(), ExchangeOption = d.Option };
            ctx.Add(new Exchange
            {
                ExchangeDate = Day.AddDays(1), Customer = c1, BranchOffice = d.Office1, PointsLog = new CustomerPointsLog { Customer = c1, Points = -15, LogDate = Day.AddDays(1) },
                ExchangeOptions = new List<ExchangeExchangeOption> { line },
                Detail = new List<ExchangeDetail> { new ExchangeDetail { Article = d.Article, Amount = 2, ExchangeExchangeOption = line } }
            });
            // Price 200 and 50 points give the 50 / 200 = 0.25 points per peso that report 022 is
            // expected to return.
            ctx.Add(new Promotion { Name = d.Tag, Price = 200, Points = 50, ActivatedDate = Day, ValidSinceDate = DateTime.Today.AddDays(-1), ValidToDate = DateTime.Today.AddDays(1) });
            ctx.SaveChanges();
            // Ids are read only after SaveChanges, once the store has assigned them.
            d.Group = group.Id;
            d.Region = region.Id;
            return d;
        }

        /// <summary>
        /// Adds the customer without saving; Seed's final SaveChanges persists it, while the third
        /// test saves on its own.
        /// </summary>
        private static Customer NewCustomer(IDataContext ctx, Data d, string n, BranchOffice office, DateTimeOffset created, DateTimeOffset? form)
        {
            var customer = new Customer { Person = new Person { UidCode = "DNI", UidSerie = d.Tag + n }, RegisterBy = office, CreatedDate = created, FormDate = form, Cards = new List<CustomerCard>() };
            ctx.Add(customer);
            return customer;
        }

        /// <summary>
        /// Each sale carries a points log with the same date and a positive amount, which is what
        /// the earned-point totals add up.
        /// </summary>
        private static Sale NewSale(IDataContext ctx, Customer customer, BranchOffice office, DateTimeOffset date, int points)
        {
            var sale = new Sale { SaleDate = date, Customer = customer, BranchOffice = office, PointsLog = new CustomerPointsLog { Customer = customer, Points = points, LogDate = date } };
            ctx.Add(sale);
            return sale;
        }

        /// <summary>
        /// Report 005 covers all data in the store, so callers compare this count before and after
        /// adding rows instead of expecting a fixed number.
        /// </summary>
        private int CouponsCustomers(int coupons)
        {
            var row = _reports.GetReport005().Rows.FirstOrDefault(r => r.Coupons == coupons);
            return row == null ? 0 : row.Customers;
        }

        [Fact]
        public void CountRegistrationsByOfficeFranchiseStatusDayAndMonth()
        {
            // The period is 10 to 11 March, so c3, created on 10 April, is not in Total.
            var byOffice = _reports.QueryCountCustomerByBranchOffice(_d.Group, Day.Date, Day.Date.AddDays(1), 1);
            Assert.Equal(new[] { 2, 0 }, byOffice.CustomerByBranchOfficeList.Select(r => r.Count));
            Assert.Equal(new[] { 1, 0 }, byOffice.CustomerByBranchOfficeList.Select(r => r.CountMore));
            Assert.Equal(new[] { 0, 1 }, byOffice.CustomerByBranchOfficeList.Select(r => r.CountPendingCards));
            Assert.Equal(2, byOffice.Total);

            // The 40-day window reaches 19 April and takes in c3, which raises the total to 3.
            var byFranchise = _reports.QueryCountCustomerByFranchise(Day.Date, Day.Date.AddDays(40), null, 0);
            var rows = byFranchise.CustomerByFranchiseList.Where(r => r.FranchiseGroupId == _d.Group).ToList();
            // Offices without a place are grouped as "Sin Region" / "Sin Provincia" with id 0, sorted by name.
            Assert.Equal(new[] { _d.Tag + "R", "Sin Region" }, rows.Select(r => r.BranchOfficeRegion));
            Assert.Equal(new[] { _d.Tag + "S", "Sin Provincia" }, rows.Select(r => r.BranchOfficeState));
            Assert.Equal(new int?[] { _d.Region, 0 }, rows.Select(r => r.BranchOfficeRegionId));
            Assert.Equal(new[] { 2, 0 }, rows.Select(r => r.CountCustomersMore));
            Assert.Equal(new[] { 0, 1 }, rows.Select(r => r.CountPendingCardsMore));
            Assert.Equal(3, byFranchise.Total);
            Assert.Equal(1, byFranchise.TotPendingCards);
            // Ordering by RegionId puts the id-0 "Sin Region" group ahead of the seeded region.
            var totals = byFranchise.CustomerTotalByFranchise.Where(t => t.FranchiseGroupId == _d.Group).OrderBy(t => t.RegionId).ToList();
            Assert.Equal(new[] { 2, 2 }, totals.Select(t => t.TotCards));
            Assert.Equal(new[] { 1, 2 }, totals.Select(t => t.TotalRegions));
            Assert.All(totals, t => Assert.Equal(3, t.TotalByFranchiseGroup));
            Assert.Equal(new[] { _d.Tag + "1" }, _reports.QueryCountCustomerByFranchise(null, null, _d.Region, null).CustomerByFranchiseList.Select(r => r.BranchOfficeCode));

            var status = _reports.QueryCountCustomerByStatus();
            // Other tests also add customers and cards, so only a lower bound can be checked.
            Assert.True(status.Customers >= _d.CustomersBefore + 3 && status.PendingCards >= _d.PendingCardsBefore + 1);

            var days = _reports.ReportCountCustomersAndPendingCustomers().CustomerCounts.Where(c => c.Date.Year == 2001).ToList();
            // One row for each day on which a customer was created: 10 and 11 March, then 10
            // April; only 10 March has the pending card.
            Assert.Equal(new[] { Day.Date, Day.Date.AddDays(1), Day.Date.AddDays(31) }, days.Select(c => c.Date));
            Assert.Equal(new[] { 1, 0, 0 }, days.Select(c => c.PendingCard));

            // Indicators are dated the last day of their month.
            var march = _reports.ReportCardsIndicator().Indicators.Where(i => i.Period == new DateTime(2001, 3, 31)).ToList();
            Assert.Equal(new[] { "Customers", "PendingCards" }, march.Select(i => i.Objective));
            // March has c1 and c2 as customers, since c3 falls in April, plus one pending card.
            Assert.Equal(new[] { 2, 1 }, march.Select(i => i.Value));
            Assert.All(march, i => Assert.Equal("03", i.PeriodMonth));

            var results = _reports.GetReportResults(Day.Date, Day.Date.AddDays(1));
            // Customers are c1 and c2, with one pending card; the 4 coupons are 10, 20, 5 and the
            // pending sale; earned points are 10 + 20 + 5 = 35, leaving out the pending 7 and the
            // invalidated 8; there is one exchange of 15 points.
            Assert.Equal(new[] { 2, 1, 4, 35, 1, 15 }, new[] { results.Customers, results.PendingCards, results.Coupons, results.EarnedPoints, results.Exchanges, results.ExchangedPoints });
            Assert.Equal(Day.AddDays(-2), _reports.GetProgramBeginDate().MinDateOfCustomerForm);
        }

        [Fact]
        public void NumberedReportsOfIntakesCardsAndPoints()
        {
            // From midnight on 10 March to 23:00 UTC on 11 March, which covers both days with
            // sales.
            DateTimeOffset since = Day.AddHours(-12), to = Day.AddDays(1).AddHours(11);
            // Filtering by region leaves only office 1: one card and two coupons on 10 March, then
            // one valid coupon on 11 March.
            var r001 = _reports.GetReport001(since, to, _d.Region).Rows;
            Assert.Equal(new[] { Day.Date, Day.Date.AddDays(1) }, r001.Select(r => r.Date));
            Assert.Equal(new[] { 1, 0 }, r001.Select(r => r.Cards));
            Assert.Equal(new[] { 2, 1 }, r001.Select(r => r.Coupons));

            var r002 = _reports.GetReport002(since, to, _d.Group, null).Rows.Single();
            Assert.Equal(new[] { 4, 2 }, new[] { r002.Coupons, r002.Customers });
            var r003 = _reports.GetReport003(since, to, _d.Group, null).Rows.Single();
            Assert.Equal(new[] { 35, 15 }, new[] { r003.EarnedPoints, r003.ExchangedPoints });
            // Office 1 has three valid coupons (10, 20 and 5), and office 2 has the pending sale.
            Assert.Equal(new[] { 3, 1 }, _reports.GetReport011(_d.Group, since, to).Rows.Select(r => r.Coupons));
            Assert.Equal(new[] { null, _d.Tag + "R" }, _reports.GetReport012(since, to, _d.Group, null).Rows.Select(r => r.RegionName));
            Assert.Equal(new[] { 1, 0, 1, 3, 1, 1 }, _reports.GetReport013(since, to, _d.Group).Rows.Select(r => r.Count));
            Assert.Equal(new[] { _d.Tag + "1", _d.Tag + "2" }, _reports.GetReport014(Day, Day.AddDays(1), _d.Group, Utc, null).Rows.Select(r => r.BranchOfficeCode));
            // The time zone's days bound the period: at UTC+12, noon of 11 March is already 12 March.
            string east = TimeZoneInfo.CreateCustomTimeZone("E", TimeSpan.FromHours(12), "E", "E").ToSerializedString();
            Assert.Equal(new[] { 1 }, _reports.GetReport014(Day.AddDays(1), Day.AddDays(1), _d.Group, east, null).Rows.Select(r => r.Coupons));

            // One card in March 2001, c1's, for the region's only office.
            var r015 = _reports.GetReport015(_d.Region, null).Rows.Single();
            Assert.Equal(new[] { 2001, 3, 1, 1 }, new[] { r015.Year, r015.Month, r015.Cards, r015.TotalCards });
            Assert.Equal(new[] { _d.Tag + "-P" }, _reports.GetReport017(null, _d.Group, null, null).Rows.Select(r => r.Number));
            // The seeded gaps from form date to creation date are 2 days for c1 and 1 day for c2,
            // which match the average of 1.5 and the values 1 and 2 checked below.
            Assert.Equal(1.5, _reports.GetReport016(_d.Group, Utc).Rows.Single().AverageDays);
            Assert.Equal(new[] { 1, 2 }, _reports.GetReport025(_d.Group, Utc).Rows.Select(r => r.Days));
        }

        [Fact]
        public void NumberedReportsOfBehaviourTrendsExchangesAndPrices()
        {
            // A customer with three coupons (in 1999, outside the other reports' periods).
            int before = CouponsCustomers(3);
            // Created on 8 March 1999; this test saves its rows itself, since NewCustomer and
            // NewSale only add them.
            Customer customer = NewCustomer(_ctx, _d, "5", _d.Office2, Day.AddYears(-2), null);
            for (int i = 0; i < 3; i++) NewSale(_ctx, customer, _d.Office2, Day.AddYears(-2), 1);
            _ctx.SaveChanges();
            Assert.Equal(before + 1, CouponsCustomers(3));

            // Over 2001, 4 coupons from 2 customers give an average of 2; the cast puts all three
            // values into one decimal array.
            var march = _reports.GetReport006(new DateTimeOffset(2001, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2001, 12, 31, 0, 0, 0, TimeSpan.Zero)).Rows.Single();
            Assert.Equal(new[] { 4m, 2m, 2m }, new[] { (decimal)march.Coupons, march.Customers, march.Average });
            // Selecting the row by the tag used as notification type code keeps other tests'
            // notifications out.
            Assert.Equal(1, _reports.GetReport007(Day, Day).Rows.Single(r => r.NotificationTypeCode == _d.Tag).Count);
            var r008 = _reports.GetReport008(new DateTimeOffset(2001, 3, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2001, 4, 30, 0, 0, 0, TimeSpan.Zero)).Rows.ToList();
            Assert.Equal(new[] { 2, 1 }, r008.Select(r => r.Customers));
            // April's running total is March's plus c3.
            Assert.Equal(r008[0].TotalCustomers + 1, r008[1].TotalCustomers);

            // The region's only exchange: the one of 15 points on 11 March.
            var r018 = _reports.GetReport018(_d.Region, Day, Day.AddDays(1), null, Utc).Rows.Single();
            Assert.Equal(new[] { 1, 15 }, new[] { r018.Exchanges, r018.Points });
            // The amount 2 comes from the exchange's single detail line for the seeded article.
            Assert.Equal(2, _reports.GetReport023(_d.Region, Day, Day.AddDays(2)).Rows.Single(r => r.ArticleId == _d.Article.Id).Amount);
            var r024 = _reports.GetReport024(null, _d.Group, Day, Day.AddDays(1), Utc).Rows.Single();
            Assert.Equal(new[] { _d.Option.Id, 1 }, new[] { r024.ExchangeOptionId, r024.Exchanges });
            Assert.Contains(_reports.GetReport020().Rows, r => r.ExchangeOptionId == _d.Option.Id && r.Price == 3);
            Assert.Equal(0.25m, _reports.GetReport022().Rows.Single(r => r.Name == _d.Tag).PointsPerPeso);
        }
    }
}
