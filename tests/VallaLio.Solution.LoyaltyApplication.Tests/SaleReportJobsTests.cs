/*
 * Integration tests for the point-of-sale service and the report service, driven through sales,
 * exchanges, invalidations and customer registration at two branch offices of a single franchise
 * group. xUnit builds a new instance for each test, so each test runs against its own freshly made
 * group, offices, product, promotion and exchange option, all named from one tag. Sale and
 * Exchange build the requests whose point totals the assertions trace: a sale earns 55 points and
 * an exchange spends 40. The report test takes baselines first for the two reports that take no
 * franchise group, since those also count rows written by other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Service;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Service.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Service.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Service.ReportContext;
using VallaLio.Solution.LoyaltyApplication.Service.SaleProviderContext;
using Xunit;

namespace VallaLio.Solution.LoyaltyApplication.Tests
{
    [Collection("Start")]
    public class SaleReportJobsTests
    {
        private static readonly string Utc = TimeZoneInfo.Utc.ToSerializedString();
        private readonly StartFixture _fixture;
        private readonly ISaleProviderApplicationService _pos;
        private readonly IReportApplicationService _reports;
        private readonly IFranchiseApplicationService _franchises;
        private readonly ICustomerApplicationService _customers;
        /// <summary>
        /// One tag per instance names the group, its offices (tag + "A", tag + "B"), the product,
        /// promotion, option and, in most tests, the customer's card and document.
        /// </summary>
        private readonly string _tag = StartFixture.NewCode("S");
        private readonly Guid _group;
        private readonly BranchOfficeDto _office;
        private readonly BranchOfficeDto _other;
        private readonly int _product;
        private readonly int _promotion;
        private readonly int _option;

        /// <summary>A franchise group with two branch offices, a 10-point product, a 25-point promotion and a 40-point exchange option.</summary>
        public SaleReportJobsTests(StartFixture fixture)
        {
            _fixture = fixture;
            _pos = fixture.Resolve<ISaleProviderApplicationService>();
            _reports = fixture.Resolve<IReportApplicationService>();
            _franchises = fixture.Resolve<IFranchiseApplicationService>();
            _customers = fixture.Resolve<ICustomerApplicationService>();
            // The group's name is the tag, which ValidateBranchOffice later reports as
            // FranchiseGroupName.
            _group = _franchises.AddFranchiseGroup(new FranchiseGroupSaveDto { Code = _tag, Name = _tag, UidCode = "CUIT", UidSerie = _tag, UserName = _tag, Password = "p" }).Id;
            _office = _franchises.AddBranchOffice(new BranchOfficeDto { Code = _tag + "A", Name = "A", FranchiseGroupId = _group });
            _other = _franchises.AddBranchOffice(new BranchOfficeDto { Code = _tag + "B", Name = "B", FranchiseGroupId = _group });
            var products = fixture.Resolve<IProductApplicationService>();
            // The product is worth 10 points per unit.
            _product = products.AddProduct(new ProductDto { Name = _tag, Points = 10, ProductGroupId = products.AddProductGroup(new ProductGroupDto { Name = _tag }).Id }).Id;
            var today = DateTime.UtcNow.Date;
            // Activated, valid from yesterday to tomorrow on every weekday up to minute 1440, so
            // it is in force whenever the tests run.
            _promotion = fixture.Resolve<IPromotionApplicationService>().AddPromotion(new PromotionDto { Name = _tag, Points = 25, ActivatedDate = DateTimeOffset.UtcNow,
                ValidSinceDate = today.AddDays(-1), ValidToDate = today.AddDays(1), ValidToMinute = 1440, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true }).Id;
            // Activated and valid today and tomorrow, so it is available for exchanges in every
            // test.
            _option = fixture.Resolve<IExchangeOptionApplicationService>().AddExchangeOption(new ExchangeOptionDto { Name = _tag, Points = 40, ActivatedDate = DateTimeOffset.UtcNow, ValidSinceDate = today, ValidToDate = today.AddDays(1) }).Id;
        }

        /// <summary>
        /// Runs the call and returns the rule code of the BusinessRulesException it must throw.
        /// </summary>
        private static string Code(Action action) => Assert.Throws<BusinessRulesException>(action).Code;

        /// <summary>
        /// RegisterById ties the customer to the office it is registered at; FormDate is optional,
        /// and the intake report counts only customers that carry one.
        /// </summary>
        private CustomerDto AddCustomer(string serie, BranchOfficeDto office, DateTimeOffset? formDate = null) =>
            _customers.AddCustomer(new CustomerAddDto { Person = new PersonDto { UidCode = "DNI", UidSerie = serie, FirstName = "Eva", LastName = serie }, CardNumber = serie, RegisterById = office.Id, FormDate = formDate, UserName = "c" + serie, Password = "p" });

        /// <summary>3 units outside a promotion (30 points) and the promotion taken over 2 lines (25 points once).</summary>
        private SaleProviderSaleDto Sale(CustomerDto customer)
        {
            // One Guid shared by the two promotion lines marks them as a single taking of the
            // promotion, so its 25 points count once and those two units earn no product points: 3
            // × 10 + 25 = 55.
            var taken = Guid.NewGuid();
            return new SaleProviderSaleDto
            {
                CustomerId = customer.Id, CustomerCardId = customer.Card.Id, PaymentTypeCode = "CASH",
                Detail = new List<SaleProviderSaleDetailDto>
                {
                    new SaleProviderSaleDetailDto { ArticleId = _product, Amount = 3, PosArticleRef = "P1" },
                    new SaleProviderSaleDetailDto { ArticleId = _product, Amount = 1, SalePromotionId = taken, PromotionId = _promotion },
                    new SaleProviderSaleDetailDto { ArticleId = _product, Amount = 1, SalePromotionId = taken, PromotionId = _promotion }
                }
            };
        }

        private SaleProviderExchangeDto Exchange(CustomerDto customer)
        {
            // Both lines share one Guid, so the 40-point option is charged once for them whatever
            // their amounts: 40, not 80.
            var taken = Guid.NewGuid();
            return new SaleProviderExchangeDto { CustomerId = customer.Id, Detail = new List<SaleProviderExchangeDetailDto>
            {
                new SaleProviderExchangeDetailDto { ArticleId = _product, Amount = 1, ExchangeExchangeOptionId = taken, ExchangeOptionId = _option },
                new SaleProviderExchangeDetailDto { ArticleId = _product, Amount = 2, ExchangeExchangeOptionId = taken, ExchangeOptionId = _option }
            } };
        }

        [Fact]
        public void IdentifyCustomerByCardAndDocumentWithPointsLastBuysAndDeactivatedCard()
        {
            var customer = AddCustomer(_tag, _office);
            // The customer is registered at the first office but buys at the other one.
            _pos.AddSale(Sale(customer), _other.Id);

            var byCard = _pos.GetCustomer(_tag, _office.Id).Customer;
            Assert.Equal(customer.Id, byCard.Id);
            // The one sale earned 3 × 10 + 25 = 55 points.
            Assert.Equal(55, byCard.Points);
            // Asked at the office it was registered at, the customer is loyal here even though it
            // has not bought here.
            Assert.True(byCard.IsLoyalHere);
            Assert.NotNull(byCard.LastBuyDate);
            // The only purchase was at the other office, so there is no last purchase here.
            Assert.Null(byCard.LastBuyHereDate);
            var byDocument = _pos.GetCustomer("DNI", _tag, _other.Id);
            Assert.Equal(customer.Card.Id, byDocument.Customer.CustomerCardId);
            // At the office where the sale took place, the last purchase and the last purchase
            // here are the same date.
            Assert.Equal(byDocument.Customer.LastBuyDate, byDocument.Customer.LastBuyHereDate);
            Assert.Empty(byDocument.BusinessRules);

            // Unknown card numbers and unknown documents both raise CustomerNotExists.
            Assert.Equal(BusinessRulesCode.CustomerNotExists.Code, Code(() => _pos.GetCustomer(_tag + "X", _office.Id)));
            Assert.Equal(BusinessRulesCode.CustomerNotExists.Code, Code(() => _pos.GetCustomer("DNI", _tag + "X", _office.Id)));

            var data = _fixture.Container.Resolve<IDataContext>(LoyaltyApplicationStart.ContextName);
            data.Query<Card>().Single(c => c.Number == _tag).DeactivatedDate = DateTimeOffset.UtcNow;
            data.SaveChanges();
            // A deactivated card does not throw; the customer is still returned with the
            // DeactivatedCard rule listed in BusinessRules.
            Assert.Equal(BusinessRulesCode.DeactivatedCard.Code, _pos.GetCustomer(_tag, _office.Id).BusinessRules.Single().Code);
        }

        [Fact]
        public void SaleEarnsPointsAndInvalidationTakesThemBackOnce()
        {
            var customer = AddCustomer(_tag, _office);
            var sale = _pos.AddSale(Sale(customer), _office.Id);
            // For a customer with no earlier points, the sale's points and the new balance are
            // both 55.
            Assert.Equal(55, sale.Points);
            Assert.Equal(55, sale.CustomerPoints);
            // The last detail line, a promotion line, keeps its promotion id in the stored sale.
            Assert.Equal(_promotion, sale.Sale.Detail.Last().PromotionId);
            // A second identical sale takes the balance to 55 + 55 = 110.
            Assert.Equal(110, _pos.AddSale(Sale(customer), _office.Id).CustomerPoints);

            // Invalidating from an office the sale was not made at is refused as if the sale did
            // not exist.
            Assert.Equal(BusinessRulesCode.SaleNotExists.Code, Code(() => _pos.InvalidateSale(sale.Id, _other.Id)));
            var invalidated = _pos.InvalidateSale(sale.Id, _office.Id);
            // The sale's 55 points are taken back, leaving 110 - 55 = 55.
            Assert.Equal(55, invalidated.Points);
            Assert.Equal(55, invalidated.CustomerPoints);
            Assert.Equal(BusinessRulesCode.SaleAlreadyInvalidated.Code, Code(() => _pos.InvalidateSale(sale.Id, _office.Id)));
            // The sale left two movements: the original +55 and the -55 of its invalidation.
            Assert.Equal(new[] { 55, -55 }, _customers.GetCustomerMovementsByCode(customer.Id, sale.Id.ToString(), CodeConst.MovementOperationType.Sale.Code).Movements.Select(m => m.Points));
        }

        [Fact]
        public void SaleOfAnUnregisteredCardHoldsItsPointsPendingAndUnknownCustomerIsRefused()
        {
            // No customer holds this card number yet, so the sale earns 2 × 10 = 20 points without
            // any customer.
            var pending = _pos.AddSale(new SaleProviderSaleDto { CardNumber = _tag, Detail = new List<SaleProviderSaleDetailDto> { new SaleProviderSaleDetailDto { ArticleId = _product, Amount = 2 } } }, _office.Id);
            Assert.Equal(20, pending.Points);
            // The points earned are not added to any customer's balance.
            Assert.Equal(0, pending.CustomerPoints);
            Assert.Null(pending.Sale.CustomerId);
            Assert.Equal(20, _pos.InvalidateSale(pending.Id, _office.Id).Points);
            Assert.Equal(BusinessRulesCode.SaleAlreadyInvalidated.Code, Code(() => _pos.InvalidateSale(pending.Id, _office.Id)));

            // With neither card nor customer the sale earns nothing.
            Assert.Equal(0, _pos.AddSale(new SaleProviderSaleDto { Detail = new List<SaleProviderSaleDetailDto> { new SaleProviderSaleDetailDto { ArticleId = _product, Amount = 2 } } }, _office.Id).Points);
            // An unknown customer id is refused even with no detail lines.
            Assert.Equal(BusinessRulesCode.CustomerNotExists.Code, Code(() => _pos.AddSale(new SaleProviderSaleDto { CustomerId = Guid.NewGuid(), Detail = new List<SaleProviderSaleDetailDto>() }, _office.Id)));
        }

        [Fact]
        public void ExchangeSpendsPointsItHasAndInvalidationReturnsThemOnce()
        {
            var customer = AddCustomer(_tag, _office);
            // A new customer has 0 points, below the option's 40.
            Assert.Equal(BusinessRulesCode.InsufficientPoints.Code, Code(() => _pos.AddExchange(Exchange(customer), _office.Id)));
            _pos.AddSale(Sale(customer), _office.Id);

            var exchange = _pos.AddExchange(Exchange(customer), _office.Id);
            Assert.Equal(40, exchange.Points);
            // The 55 earned by the sale less the 40 spent leaves 15.
            Assert.Equal(15, exchange.CustomerPoints);
            Assert.Equal(new[] { _option, _option }, exchange.Exchange.Detail.Select(d => d.ExchangeOptionId));
            // A second exchange needs 40 but only 15 are left.
            Assert.Equal(BusinessRulesCode.InsufficientPoints.Code, Code(() => _pos.AddExchange(Exchange(customer), _office.Id)));

            // As with sales, another office cannot see this exchange.
            Assert.Equal(BusinessRulesCode.ExchangeNotExists.Code, Code(() => _pos.InvalidateExchange(exchange.Id, _other.Id)));
            // Invalidation returns the 40 points: 15 + 40 = 55.
            Assert.Equal(55, _pos.InvalidateExchange(exchange.Id, _office.Id).CustomerPoints);
            Assert.Equal(BusinessRulesCode.ExchangeAlreadyInvalidated.Code, Code(() => _pos.InvalidateExchange(exchange.Id, _office.Id)));

            var unknown = Exchange(customer);
            unknown.Detail.First().ExchangeOptionId = -1;
            // The customer has 55 points again, so only the unknown option id (-1) can be the
            // reason for the refusal.
            Assert.Equal(BusinessRulesCode.ExchangeOptionNotAvailable.Code, Code(() => _pos.AddExchange(unknown, _office.Id)));
        }

        [Fact]
        public void ArticlesPromotionsAndExchangeOptionsOfThePointOfSale()
        {
            Assert.Equal(10, _pos.GetArticle(_product, _office.Id).Article.Points);
            Assert.Equal(BusinessRulesCode.ProductNotExists.Code, Code(() => _pos.GetArticle(-1, _office.Id)));
            // The product appears among the office's available articles marked as a product.
            Assert.Contains(_pos.QueryAvailableArticle(_office.Id).Articles, a => a.Id == _product && a.IsProduct);

            Assert.Contains(_pos.QueryActivePromotion(Utc, _office.Id).Promotions, p => p.Id == _promotion && p.Points == 25);
            // The available promotion comes back with its weekday flags and minute range.
            Assert.Contains(_pos.QueryAvailablePromotion(Utc, _office.Id).Promotions, p => p.Id == _promotion && p.Sunday && p.ValidToMinute == 1440);
            Assert.Contains(_pos.QueryAvailableExchangeOption(Utc, _office.Id).ExchangeOptions, o => o.Id == _option && o.Points == 40);

            // A newly registered customer has no active customer promotions; an unknown customer
            // id is refused.
            Assert.Empty(_pos.QueryActiveCustomerPromotion(AddCustomer(_tag, _office).Id, Utc, _office.Id).Promotions);
            Assert.Equal(BusinessRulesCode.CustomerNotExists.Code, Code(() => _pos.QueryActiveCustomerPromotion(Guid.NewGuid(), Utc, _office.Id)));
        }

        [Fact]
        public void ValidateBranchOfficeAgainstItsCode()
        {
            // The office's code is sent in lower case and still matches, so the check ignores
            // case.
            var valid = _pos.ValidateBranchOffice(_office.Id, _office.Code.ToLowerInvariant()).BranchOffice;
            Assert.Equal(_group, valid.FranchiseGroupId);
            Assert.Equal(_tag, valid.FranchiseGroupName);
            // A real office id with another office's code gives BranchOfficeNotForCode; an unknown
            // id gives BranchOfficeNotExists.
            Assert.Equal(BusinessRulesCode.BranchOfficeNotForCode.Code, Code(() => _pos.ValidateBranchOffice(_office.Id, _other.Code)));
            Assert.Equal(BusinessRulesCode.BranchOfficeNotExists.Code, Code(() => _pos.ValidateBranchOffice(Guid.NewGuid(), _office.Code)));
        }

        [Fact]
        public void CustomerCountsByBranchOfficeAndByFranchiseWithTotals()
        {
            AddCustomer(_tag + "1", _office);
            AddCustomer(_tag + "2", _office);
            AddCustomer(_tag + "3", _other);
            // The report is asked for local today only, the day the three customers were
            // registered.
            var today = DateTime.Now.Date;

            var byOffice = _reports.QueryCountCustomerByBranchOffice(_group, today, today);
            // Rows come with the office holding two customers first, then the one with one.
            Assert.Equal(new[] { 2, 1 }, byOffice.CustomerByBranchOfficeList.Select(r => r.Count));
            Assert.Equal(_office.Code, byOffice.CustomerByBranchOfficeList.First().BranchOfficeCode);
            Assert.Equal(3, byOffice.Total);
            // A window ending yesterday holds none of today's registrations.
            Assert.Equal(0, _reports.QueryCountCustomerByBranchOffice(_group, today.AddDays(-9), today.AddDays(-1)).Total);

            // No franchise group is given, so rows for every group come back and this test picks
            // out its own group and office.
            var byFranchise = _reports.QueryCountCustomerByFranchise(today, null);
            Assert.Equal(3, byFranchise.CustomerTotalByFranchise.Single(t => t.FranchiseGroupId == _group).CustomerCount);
            Assert.Equal(2, byFranchise.CustomerByFranchiseList.Single(r => r.BranchOfficeId == _office.Id).CountCustomers);
            // The report's Total is the sum of the CountCustomers of its rows.
            Assert.Equal(byFranchise.CustomerByFranchiseList.Sum(r => r.CountCustomers), byFranchise.Total);
        }

        [Fact]
        public void NumberedReportsCountTheStoredData()
        {
            // A two-hour window around now, holding every row this test writes.
            var since = DateTimeOffset.UtcNow.AddHours(-1);
            var to = DateTimeOffset.UtcNow.AddHours(1);
            // These two reports take no group, so their counts before this test's writes are kept
            // to compare against.
            var intakeBefore = _reports.GetReport001(since, to);
            // Where sums to 0 if the current month has no row yet; the check at the end uses
            // Single, which needs the row to exist.
            int monthBefore = _reports.GetReport005().Rows.Where(r => r.Year == DateTimeOffset.UtcNow.Year && r.Month == DateTimeOffset.UtcNow.Month).Sum(r => r.Customers);

            // Two of the three customers carry a FormDate, which the intake report counts as
            // forms.
            var buyer = AddCustomer(_tag + "1", _office, DateTimeOffset.UtcNow);
            AddCustomer(_tag + "2", _office);
            AddCustomer(_tag + "3", _other, DateTimeOffset.UtcNow);
            _pos.AddSale(Sale(buyer), _office.Id);
            _pos.AddExchange(Exchange(buyer), _other.Id);
            // A second sale is added and at once invalidated, so it must leave earned points
            // unchanged.
            _pos.InvalidateSale(_pos.AddSale(Sale(buyer), _office.Id).Id, _office.Id);

            var intake = _reports.GetReport001(since, to);
            Assert.Equal(intakeBefore.TotalCards + 3, intake.TotalCards);
            // Three cards were issued but only two customers gave a FormDate.
            Assert.Equal(intakeBefore.TotalForms + 2, intake.TotalForms);
            Assert.Equal(intake.TotalCards, intake.Rows.Sum(r => r.Cards));

            var customers = _reports.GetReport002(since, to, _group);
            // Two customers at the first office and one at the other.
            Assert.Equal(new[] { 2, 1 }, customers.Rows.Select(r => r.Customers));
            Assert.Equal(3, customers.Total);
            Assert.Equal(0, _reports.GetReport002(since.AddDays(-2), since.AddDays(-1), _group).Total);

            var points = _reports.GetReport003(since, to, _group);
            // Earned points stay at 55 for the first office, since the invalidated second sale
            // adds nothing; the other office earned none.
            Assert.Equal(new[] { 55, 0 }, points.Rows.Select(r => r.EarnedPoints));
            Assert.Equal(new[] { 0, 40 }, points.Rows.Select(r => r.SpentPoints));
            Assert.Equal(40, points.TotalSpentPoints);

            var held = _reports.GetReport004(_group);
            Assert.Equal(new[] { 2, 1 }, held.Rows.Select(r => r.Customers));
            // Points still held are the buyer's 55 - 40 = 15; the other two customers hold none.
            Assert.Equal(15, held.TotalPoints);

            // The three customers registered this month are added to the current month's row.
            Assert.Equal(monthBefore + 3, _reports.GetReport005().Rows.Single(r => r.Year == DateTimeOffset.UtcNow.Year && r.Month == DateTimeOffset.UtcNow.Month).Customers);
        }
    }
}
