/*
 * Exercises the product, promotion and exchange-option application services, each resolved from
 * the shared StartFixture. Every test builds its rows under a fresh NewCode tag and filters by
 * that tag, so counts and single-row checks see only what the test itself added. Each test adds
 * entities, modifies and re-reads them, then queries them through FilterInfo specs such as "Name",
 * "Active", "Available" and "ListPromotion". The time-based specs take the serialized UTC time
 * zone as their value. The refusal tests check the Code of each BusinessRulesException thrown for
 * unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Service.ProductContext;
using VallaLio.Solution.SmartLoyalty.Service.PromotionContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    /// <summary>
    /// xUnit puts every class in the "Start" collection on one shared StartFixture instance and
    /// runs them one after another, so the tests here share one store with the other test classes.
    /// </summary>
    [Collection("Start")]
    public class CatalogJobsTests
    {
        /// <summary>
        /// Passed as FilterInfo.Value for the "Active" and "Available" specs, so validity is judged
        /// in UTC.
        /// </summary>
        private static readonly string Utc = TimeZoneInfo.Utc.ToSerializedString();
        /// <summary>
        /// Set once when the type is initialised, so every day offset in this class counts from the
        /// same date.
        /// </summary>
        private static readonly DateTime Today = DateTime.UtcNow.Date;
        private readonly IProductApplicationService _products;
        private readonly IPromotionApplicationService _promotions;
        private readonly IExchangeOptionApplicationService _options;

        /// <summary>
        /// xUnit builds a new instance for each test, but the services come from the one shared
        /// fixture.
        /// </summary>
        public CatalogJobsTests(StartFixture start)
        {
            _products = start.Resolve<IProductApplicationService>();
            _promotions = start.Resolve<IPromotionApplicationService>();
            _options = start.Resolve<IExchangeOptionApplicationService>();
        }

        [Fact]
        public void ProductsAndProductGroups()
        {
            // The counts asserted below (2 products, 3 groups) hold only if this tag matches no
            // rows from other tests.
            string tag = StartFixture.NewCode("P");
            var root = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Root" });
            // Child hangs under root, and spare has no parent, so root and spare are the two
            // top-level nodes of the tree checked later.
            var child = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Child", ParentProductGroupId = root.Id });
            var spare = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Spare" });
            // After the change below, Cola has 15 points and Beer has 20, which sets the order of
            // the sorted query.
            var cola = _products.AddProduct(new ProductDto { Name = tag + "Cola", ProductGroupId = child.Id, Points = 10, WeightGrams = 500 });
            _products.AddProduct(new ProductDto { Name = tag + "Beer", ProductGroupId = root.Id, Points = 20 });

            cola.Points = 15;
            // The value is re-read through GetProduct, so the assertion checks what was stored and
            // not the local object.
            _products.ModifyProduct(cola);
            Assert.Equal(15, _products.GetProduct(cola.Id).Points);
            spare.Name = tag + "Unused";
            _products.ModifyProductGroup(spare);
            Assert.Equal(tag + "Unused", _products.GetProductGroup(spare.Id).Name);

            var byName = new FilterInfo { Spec = "Name", Value = tag };
            // Page 1 with size 1, sorted by Points descending: Beer (20) comes before Cola (15),
            // so Beer is the only row returned.
            var sorted = _products.QueryProduct(1, 1, new[] { new SortInfo { Field = "Points", Direction = OrderDirection.Descending } }, byName);
            Assert.Equal(tag + "Beer", sorted.Single().Name);
            Assert.Equal(2, _products.CountProduct(byName));
            // The three groups are Root, Child and the renamed Unused, because the new name still
            // starts with the tag.
            Assert.Equal(3, _products.CountProductGroup(byName));

            // With size 0 the test expects every matching top-level group, root before spare, with
            // child nested under root rather than listed on its own.
            var tree = _products.QueryProductGroup(1, 0, null, byName);
            Assert.Equal(new[] { root.Id, spare.Id }, tree.Select(g => g.Id));
            Assert.Equal(child.Id, tree.First().ChildProductGroup.Single().Id);

            // Spare holds no products or sub-groups, so it can be removed, and afterwards the
            // lookup gives null instead of throwing.
            Assert.True(_products.RemoveProductGroup(spare));
            Assert.Null(_products.GetProductGroup(spare.Id));
        }

        [Fact]
        public void ProductRulesRefuseUnknownGroupsAndKeepGroupsInUse()
        {
            string tag = StartFixture.NewCode("P");
            var group = _products.AddProductGroup(new ProductGroupDto { Name = tag });
            _products.AddProductGroup(new ProductGroupDto { Name = tag + "Sub", ParentProductGroupId = group.Id });

            // Unknown ids are refused with codes; -1 is used as an id that no stored row has.
            Assert.Equal("ProductGroupNotExists", Assert.Throws<BusinessRulesException>(() => _products.AddProduct(new ProductDto { Name = tag, ProductGroupId = -1 })).Code);
            Assert.Equal("ProductGroupNotExists", Assert.Throws<BusinessRulesException>(() => _products.AddProductGroup(new ProductGroupDto { ParentProductGroupId = -1 })).Code);
            Assert.Equal("ProductGroupNotExists", Assert.Throws<BusinessRulesException>(() => _products.RemoveProductGroup(new ProductGroupDto { Id = -1 })).Code);
            Assert.Equal("ProductNotExists", Assert.Throws<BusinessRulesException>(() => _products.ModifyProduct(new ProductDto { Id = -1, ProductGroupId = group.Id })).Code);
            // A group that still has a sub-group is not removed; the call reports false instead of
            // throwing.
            Assert.False(_products.RemoveProductGroup(group));
            // A missing product comes back as null, unlike the modify and remove calls above,
            // which throw.
            Assert.Null(_products.GetProduct(-1));
        }

        /// <summary>
        /// Builds an unsaved promotion priced 5 that is valid from Today+sinceDays to Today+toDays,
        /// within the minutes sinceMinute..toMinute of each enabled weekday. The default 0..1440
        /// covers a whole day.
        /// </summary>
        private PromotionDto NewPromotion(string name, int sinceDays, int toDays, int sinceMinute = 0, int toMinute = 1440, params DayOfWeek[] days)
        {
            // If no weekdays are given, all seven are enabled.
            var on = days.Length == 0 ? Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToArray() : days;
            return new PromotionDto
            {
                Name = name, Price = 5, ValidSinceDate = Today.AddDays(sinceDays), ValidToDate = Today.AddDays(toDays),
                ValidSinceMinute = sinceMinute, ValidToMinute = toMinute,
                Monday = on.Contains(DayOfWeek.Monday), Tuesday = on.Contains(DayOfWeek.Tuesday), Wednesday = on.Contains(DayOfWeek.Wednesday),
                Thursday = on.Contains(DayOfWeek.Thursday), Friday = on.Contains(DayOfWeek.Friday),
                Saturday = on.Contains(DayOfWeek.Saturday), Sunday = on.Contains(DayOfWeek.Sunday)
            };
        }

        [Fact]
        public void Promotions()
        {
            string tag = StartFixture.NewCode("M");
            var branchOffice = Guid.NewGuid();
            var dto = NewPromotion(tag, 0, 10);
            // One group with amount 2 and a single detail for article 1.
            dto.Groups = new List<PromotionGroupDto> { new PromotionGroupDto { Amount = 2, Details = new List<PromotionDetailDto> { new PromotionDetailDto { ArticleId = 1 } } } };
            var promotion = _promotions.AddPromotion(dto);
            // The test expects the promotion just added to hold the highest id.
            Assert.Equal(promotion.Id, _promotions.GetMaxPromotionId());
            // A promotion is not activated when it is added; ActivatePromotion is needed before
            // the "Active" filter can find it.
            Assert.Null(promotion.ActivatedDate);

            promotion.Name = tag + "X";
            promotion.Groups.Add(new PromotionGroupDto { Amount = 1, Details = new List<PromotionDetailDto> { new PromotionDetailDto { ArticleId = 1 }, new PromotionDetailDto { ArticleId = 2 } } });
            // The returned promotion carries the stored groups with their ids, which the detail
            // count below needs to pick the amount-1 group.
            promotion = _promotions.ModifyPromotion(promotion);
            Assert.Equal(2, _promotions.CountPromotionGroup(promotion.Id));
            Assert.Equal(2, _promotions.CountPromotionDetail(promotion.Groups.Single(g => g.Amount == 1).Id));

            promotion.PromotionApplyFranchises = new List<PromotionApplyFranchiseDto> { new PromotionApplyFranchiseDto { BranchOfficeId = branchOffice } };
            promotion.PromotionApplyCustomers = new List<PromotionApplyCustomerDto> { new PromotionApplyCustomerDto { CustomerId = Guid.NewGuid() } };
            // Applies are saved by their own call, separately from ModifyPromotion.
            _promotions.ModifyPromotionApplies(promotion);
            Assert.Single(_promotions.GetPromotion(promotion.Id).PromotionApplyCustomers);

            Assert.True(_promotions.ActivatePromotion(promotion));
            var active = new FilterInfo { Spec = "Active", Value = Utc };
            // The branchOffice argument limits the result to promotions applied to that office, so
            // this query sees only this test's promotion.
            Assert.Equal(tag + "X", _promotions.QueryPromotion(1, 10, null, active, branchOffice).Single().Name);
            Assert.Equal(1, _promotions.CountPromotion(new FilterInfo { Spec = "Name", Value = tag }));
            Assert.Equal(tag + "X", _promotions.QueryPromotion(1, 10, null, new FilterInfo { Spec = "Name", Value = tag }).Single().Name);
            Assert.True(_promotions.DeactivatePromotion(promotion));
            // After deactivation, the same query returns nothing.
            Assert.Empty(_promotions.QueryPromotion(1, 10, null, active, branchOffice));
        }

        [Fact]
        public void PromotionValidityWeekdaysMinutesAndBranchOffices()
        {
            string tag = StartFixture.NewCode("M");
            var branchOffice = Guid.NewGuid();
            // laterToday starts one minute after the current UTC minute: at 14:30 that is
            // 14*60+30+1 = 871.
            var now = DateTime.UtcNow;
            // fromYesterdayNight runs from minute 0 to 2880 on yesterday's weekday, a two-day span
            // that reaches into today.
            var yesterday = Today.AddDays(-1).DayOfWeek;
            var cases = new Dictionary<string, PromotionDto>
            {
                ["inForce"] = NewPromotion(tag, -1, 1),
                ["future"] = NewPromotion(tag, 1, 2),
                ["expired"] = NewPromotion(tag, -3, -1),
                ["otherDays"] = NewPromotion(tag, -1, 1, 0, 1440, Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Where(d => d != Today.DayOfWeek).ToArray()),
                ["laterToday"] = NewPromotion(tag, -1, 1, now.Hour * 60 + now.Minute + 1, 1440, Today.DayOfWeek),
                ["fromYesterdayNight"] = NewPromotion(tag, -1, 1, 0, 2880, yesterday),
                ["inactive"] = NewPromotion(tag, -1, 1),
            };
            // Maps each stored id back to its case name, so query results can be compared by name.
            var ids = new Dictionary<int, string>();
            foreach (var item in cases)
            {
                item.Value.PromotionApplyFranchises = new List<PromotionApplyFranchiseDto> { new PromotionApplyFranchiseDto { BranchOfficeId = branchOffice } };
                var added = _promotions.AddPromotion(item.Value);
                ids[added.Id] = item.Key;
                // Every case except "inactive" is activated.
                if (item.Key != "inactive") _promotions.ActivatePromotion(added);
            }
            // This promotion is never activated and not applied to branchOffice, so neither query
            // below may return it.
            _promotions.AddPromotion(NewPromotion(tag + "Elsewhere", -1, 1));

            // Results are sorted by name, so the assertions do not depend on the order the service
            // returns rows in.
            Func<string, IEnumerable<string>> query = spec =>
                _promotions.QueryPromotion(1, 0, null, new FilterInfo { Spec = spec, Value = Utc }, branchOffice).Select(p => ids[p.Id]).OrderBy(n => n);
            // "Active" needs activation plus date, weekday and minute in force now. That leaves
            // inForce, and fromYesterdayNight through its carry-over into today.
            Assert.Equal(new[] { "fromYesterdayNight", "inForce" }, query("Active"));
            // "Available" keeps activated promotions that have not expired, including future,
            // laterToday and otherDays, but not expired or inactive.
            Assert.Equal(new[] { "fromYesterdayNight", "future", "inForce", "laterToday", "otherDays" }, query("Available"));
            var firstTwo = ids.Keys.Take(2).ToList();
            // "ListPromotion" takes comma-separated ids; the test expects the promotions back in
            // the order the ids were listed.
            Assert.Equal(firstTwo, _promotions.QueryPromotion(1, 0, null, new FilterInfo { Spec = "ListPromotion", Value = string.Join(",", firstTwo) }).Select(p => p.Id));

            var first = new PromotionDto { Id = ids.Keys.First() };
            // The first case, inForce, is already active, so activating it again reports false;
            // deactivation then succeeds once and reports false on the second try.
            Assert.False(_promotions.ActivatePromotion(first));
            Assert.True(_promotions.DeactivatePromotion(first));
            Assert.False(_promotions.DeactivatePromotion(first));
            Assert.Equal("PromotionNotExists", Assert.Throws<BusinessRulesException>(() => _promotions.ActivatePromotion(new PromotionDto { Id = -1 })).Code);
            Assert.Equal("PromotionNotExists", Assert.Throws<BusinessRulesException>(() => _promotions.ModifyPromotionApplies(new PromotionDto { Id = -1 })).Code);
        }

        [Fact]
        public void ExchangeOptions()
        {
            string tag = StartFixture.NewCode("E");
            // The option is valid from today for five days, with 100 points and one group holding
            // article 1.
            var option = _options.AddExchangeOption(new ExchangeOptionDto
            {
                Name = tag, Points = 100, ValidSinceDate = Today, ValidToDate = Today.AddDays(5),
                Groups = new List<ExchangeOptionGroupDto> { new ExchangeOptionGroupDto { Amount = 1, Details = new List<ExchangeOptionDetailDto> { new ExchangeOptionDetailDto { ArticleId = 1 } } } }
            });
            option.Points = 80;
            option = _options.ModifyExchangeOption(option);
            Assert.Equal(80, _options.GetExchangeOption(option.Id).Points);
            // Modifying the points keeps the group and its detail in the returned option.
            Assert.Equal(1, option.Groups.Single().Details.Single().ArticleId);

            var byName = new FilterInfo { Spec = "Name", Value = tag };
            Assert.Equal(1, _options.CountExchangeOption(byName));
            // The sort on Id gives no direction and relies on the SortInfo default.
            Assert.Equal(option.Id, _options.QueryExchangeOption(1, 10, new[] { new SortInfo { Field = "Id" } }, byName).Single().Id);

            var active = new FilterInfo { Spec = "Active", Value = Utc };
            // Being within its validity dates is not enough: the option joins the "Active" results
            // only after ActivateExchangeOption.
            Assert.DoesNotContain(_options.QueryExchangeOption(1, 0, null, active), o => o.Id == option.Id);
            Assert.True(_options.ActivateExchangeOption(option));
            Assert.Contains(_options.QueryExchangeOption(1, 0, null, active), o => o.Id == option.Id);
            Assert.True(_options.DeactivateExchangeOption(option));
            // Deactivation clears ActivatedDate on the stored option.
            Assert.Null(_options.GetExchangeOption(option.Id).ActivatedDate);
        }

        [Fact]
        public void ExchangeOptionValidityAndRefusals()
        {
            string tag = StartFixture.NewCode("E");
            var future = _options.AddExchangeOption(new ExchangeOptionDto { Name = tag, ValidSinceDate = Today.AddDays(1), ValidToDate = Today.AddDays(2) });
            var expired = _options.AddExchangeOption(new ExchangeOptionDto { Name = tag, ValidSinceDate = Today.AddDays(-2), ValidToDate = Today.AddDays(-1) });
            _options.ActivateExchangeOption(future);
            _options.ActivateExchangeOption(expired);

            // "Available" keeps the activated option that has not started yet and drops the one
            // that has already ended.
            var available = _options.QueryExchangeOption(1, 0, null, new FilterInfo { Spec = "Available", Value = Utc }).Select(o => o.Id).ToList();
            Assert.Contains(future.Id, available);
            Assert.DoesNotContain(expired.Id, available);
            // The future option is activated but outside its dates, so "Active" leaves it out.
            Assert.DoesNotContain(_options.QueryExchangeOption(1, 0, null, new FilterInfo { Spec = "Active", Value = Utc }), o => o.Id == future.Id);
            // False because the option was already activated above.
            Assert.False(_options.ActivateExchangeOption(future));
            Assert.Equal("ExchangeOptionNotExists", Assert.Throws<BusinessRulesException>(() => _options.ModifyExchangeOption(new ExchangeOptionDto { Id = -1 })).Code);
            Assert.Equal("ExchangeOptionNotExists", Assert.Throws<BusinessRulesException>(() => _options.DeactivateExchangeOption(new ExchangeOptionDto { Id = -1 })).Code);
        }
    }
}
