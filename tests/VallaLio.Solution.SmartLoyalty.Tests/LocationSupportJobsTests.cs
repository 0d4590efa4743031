/*
 * Exercises the location and support application services, resolved from the shared start fixture,
 * against the real data store. Every test creates its own rows under fresh codes from
 * StartFixture.NewCode, so tests that share the store do not clash. Store writes entities straight
 * into a data context when the test needs rows the services do not add. RuleOf reduces an expected
 * BusinessRulesException to its rule code. Queries over shared tables are checked with Contains or
 * DoesNotContain, because rows from other tests are also present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Domain.SupportContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CalendarContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Service.LocationContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service.SupportContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    /// <summary>
    /// Every class in the "Start" collection gets the same StartFixture instance, and xUnit does
    /// not run tests of one collection in parallel.
    /// </summary>
    [Collection("Start")]
    public class LocationSupportJobsTests
    {
        private readonly StartFixture _start;
        private readonly ILocationApplicationService _locations;
        private readonly ISupportApplicationService _support;

        public LocationSupportJobsTests(StartFixture start)
        {
            _start = start;
            _locations = start.Resolve<ILocationApplicationService>();
            _support = start.Resolve<ISupportApplicationService>();
        }

        /// <summary>
        /// Resolves the context registered under SmartLoyaltyStart.ContextName, adds every entity
        /// and saves them in one call. Tests read the Ids of the stored entities afterwards. Called
        /// with no entities, it only returns a context for querying, as the web service access test
        /// does.
        /// </summary>
        private IDataContext Store(params object[] entities)
        {
            var ctx = _start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
            foreach (var entity in entities) ctx.Add(entity);
            ctx.SaveChanges();
            return ctx;
        }

        /// <summary>
        /// A null parentId makes a root location, which is what QueryChildrenLocation() with no
        /// arguments lists.
        /// </summary>
        private LocationDto Add(string name, int? parentId = null) =>
            _locations.AddLocation(new LocationDto { Code = StartFixture.NewCode("L"), Name = name, ParentLocationId = parentId });

        /// <summary>
        /// Assert.Throws fails the test if nothing is thrown or if the exception is not exactly
        /// BusinessRulesException, so a caller only has to compare the returned code.
        /// </summary>
        private static string RuleOf(Action call) => Assert.Throws<BusinessRulesException>(call).Code;

        [Fact]
        public void AddLocation_IsFoundByIdAndCode_WithParentAttributesAndPoi()
        {
            var state = Add("State");
            var city = _locations.AddLocation(new LocationDto
            {
                Code = StartFixture.NewCode("C"), Name = "City", ParentLocationId = state.Id,
                Attributes = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Population", Value = "10" } },
                Poi = new PoiDto { Lat = -31.4, Lng = -64.2 }
            });

            var byId = _locations.GetLocation(city.Id);
            Assert.Equal(state.Code, byId.ParentLocation.Code);
            Assert.Equal("10", byId.Attributes.Single().Value);
            Assert.Equal(-64.2, byId.Poi.Lng);
            Assert.Equal(city.Id, _locations.GetLocation(city.Code).Id);
            // An unknown code is expected to give null rather than throw.
            Assert.Null(_locations.GetLocation(StartFixture.NewCode("none")));
        }

        [Fact]
        public void ModifyLocation_ChangesFieldsAndReplacesAttributeValue()
        {
            var location = _locations.AddLocation(new LocationDto { Code = StartFixture.NewCode("M"), Name = "Old",
                Attributes = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Population", Value = "1" } } });
            location.Name = "New";
            location.Attributes = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Population", Value = "2" } };

            _locations.ModifyLocation(location);

            var stored = _locations.GetLocation(location.Id);
            Assert.Equal("New", stored.Name);
            // Single() shows that the new attribute list replaces the stored values: the old "1"
            // must not remain next to "2".
            Assert.Equal("2", stored.Attributes.Single().Value);
        }

        [Fact]
        public void LocationRules_RefuseDuplicateCodeUnknownOrLoopingParentAndUnknownLocation()
        {
            var state = Add("State");
            var city = Add("City", state.Id);

            // Only Code is set, and it repeats the city's code, so the expected rule is the
            // duplicate code.
            Assert.Equal("LocationCodeExists", RuleOf(() => _locations.AddLocation(new LocationDto { Code = city.Code })));
            // No location has Id -1, so the parent cannot be found.
            Assert.Equal("LocationParentInvalid", RuleOf(() => Add("X", -1)));
            // Making the state a child of its own city would create the loop state → city → state,
            // which ModifyLocation must refuse.
            state.ParentLocationId = city.Id;
            Assert.Equal("LocationParentInvalid", RuleOf(() => _locations.ModifyLocation(state)));
            Assert.Equal("LocationNotExists", RuleOf(() => _locations.ModifyLocation(new LocationDto { Id = -1 })));
        }

        [Fact]
        public void QueryChildrenLocation_GivesChildrenSortedOrTheRoots()
        {
            var state = Add("State");
            Add("B", state.Id);
            Add("A", state.Id);

            // B is added before A, yet with true as the second argument the test expects name
            // order: A, then B.
            Assert.Equal(new[] { "A", "B" }, _locations.QueryChildrenLocation(state.Id, true).Select(l => l.Name));
            var roots = _locations.QueryChildrenLocation();
            Assert.Contains(roots, l => l.Id == state.Id);
            // Roots from other tests are also returned, so the test checks only that its state is
            // among them and that no root has a parent.
            Assert.All(roots, l => Assert.Null(l.ParentLocationId));
        }

        [Fact]
        public void QueryLocation_FiltersSortsAndPages()
        {
            var state = Add("State");
            Add("A", state.Id);
            Add("B", state.Id);
            var filter = new List<FilterInfo> { new FilterInfo { Spec = "ParentLocationId", Value = state.Id.ToString() } };
            var sort = new List<SortInfo> { new SortInfo { Field = "Name", Direction = OrderDirection.Descending } };

            // The filter keeps the two children and the descending sort gives B, A. Page 0 with
            // size 1 gives just B, and size 0 is expected to return every match.
            Assert.Equal(new[] { "B" }, _locations.QueryLocation(0, 1, sort, filter).Select(l => l.Name));
            Assert.Equal(new[] { "B", "A" }, _locations.QueryLocation(0, 0, sort, filter).Select(l => l.Name));
        }

        [Fact]
        public void WithClub_SelectsCitiesHoldingABranchOfficeAndTheirStates()
        {
            var state = Add("State");
            var emptyState = Add("Empty");
            var clubCity = Add("Club", state.Id);
            var plainCity = Add("Plain", state.Id);
            Add("Other", emptyState.Id);
            var franchise = _start.Resolve<IFranchiseApplicationService>();
            var code = StartFixture.NewCode("B");
            // The one generated code also serves as the group's name and user name, so the group
            // does not clash with other runs.
            var group = franchise.AddFranchiseGroup(new FranchiseGroupSaveDto { Code = code, Name = code, UserName = code, Password = "p" });
            var office = franchise.AddBranchOffice(new BranchOfficeDto { Code = code, FranchiseGroupId = group.Id, LocationId = plainCity.Id });
            // The office starts in plainCity and is moved to clubCity. After the move, plainCity
            // must count as a city without a club.
            franchise.ModifyBranchOffice(new BranchOfficeDto { Id = office.Id, Code = code, LocationId = clubCity.Id });
            Assert.Equal(clubCity.Id, franchise.GetBranchOffice(office.Id).LocationId);

            Assert.Equal(new[] { clubCity.Id }, _locations.GetCitiesWithClub(state.Id).Select(l => l.Id));
            var states = _locations.GetStatesWithClub();
            Assert.Contains(states, l => l.Id == state.Id);
            // emptyState's only city has no branch office, so the state must be left out.
            Assert.DoesNotContain(states, l => l.Id == emptyState.Id);
            Assert.Equal(clubCity.Id, _locations.GetCityWithClub(clubCity.Id).Id);
            Assert.Null(_locations.GetCityWithClub(plainCity.Id));
        }

        [Fact]
        public void GetCitiesWithOutRegion_LeavesOutCitiesOfARegion()
        {
            var state = Add("State");
            var inRegion = Add("In", state.Id);
            var free = Add("Free", state.Id);
            // The region is saved together with its link to the "In" city, so only "Free" is left
            // with no region.
            Store(new RegionLocation { LocationId = inRegion.Id, Region = new Region { Code = StartFixture.NewCode("R") } });

            Assert.Equal(new[] { free.Id }, _locations.GetCitiesWithOutRegion(state.Id).Select(l => l.Id));
        }

        [Fact]
        public void Calendar_AddsADayOnceAndListsTheDaysSince()
        {
            // A random day far in the future keeps repeated runs from hitting CalendarDateExists
            // with a day already stored.
            var day = new DateTime(2300, 1, 1).AddDays(new Random().Next(10000));
            var added = _support.AddCalendar(new CalendarDto { CalendarDate = day.AddHours(10), CalendarDateType = "Holiday" });

            // The day is sent with 10 hours added and must come back as the bare day, so the time
            // part is dropped when stored.
            Assert.Equal(day, added.CalendarDate);
            // Noon of the same day still includes the entry and the next day excludes it, which
            // shows that "since" compares whole days.
            var since = _support.QueryCalendarSince(day.AddHours(12));
            Assert.Contains(since, c => c.Id == added.Id && c.CalendarDateType == "Holiday");
            Assert.DoesNotContain(_support.QueryCalendarSince(day.AddDays(1)), c => c.Id == added.Id);
            Assert.Equal("CalendarDateExists", RuleOf(() => _support.AddCalendar(new CalendarDto { CalendarDate = day })));
        }

        [Fact]
        public void QueryTelco_GivesTheTelcoRows()
        {
            var code = StartFixture.NewCode("T");
            // Telco rows are written straight to the store, since the service only reads them.
            Store(new Telco { Code = code, Name = "Telco " + code });

            Assert.Contains(_support.QueryTelco(), t => t.Code == code && t.Name == "Telco " + code);
        }

        [Fact]
        public void QueryUidType_ComesFromMembership()
        {
            // This relies on a "DNI" uid type already existing in the store.
            Assert.Contains(_support.QueryUidType(), t => t.Code == "DNI");
        }

        [Fact]
        public void Orphans_ArePatchedThenLinkedByTheUpdate()
        {
            var group = Guid.NewGuid();
            var article = new Article { Name = "Loyalty article" };
            var orphan = new Orphan { FranchiseGroupId = group, FranchiseArticleId = 7, Description = "POS article" };
            Store(article, orphan);
            Assert.Contains(_support.QueryOphan(), o => o.Id == orphan.Id && o.Description == "POS article");
            // Before the patch, GetOrphan finds nothing for the group and the franchise article 7,
            // even though the orphan row exists.
            Assert.Null(_support.GetOrphan(group, 7));

            _support.AddOrphanPatched(new OrphanPatchedDto { FranchiseGroupId = group, FranchiseArticleId = 7, ArticleId = article.Id });

            Assert.Equal(article.Id, _support.GetOrphan(group, 7).ArticleId);
            // The update links the patched orphans to their articles and removes them from the
            // orphan list, as the next assertion checks.
            Assert.True(_support.OrphanArticleUpdate());
            Assert.DoesNotContain(_support.QueryOphan(), o => o.Id == orphan.Id);
            // ArticleId -1 matches no article, so the patch is refused.
            Assert.Equal("ProductNotExists", RuleOf(() => _support.AddOrphanPatched(new OrphanPatchedDto { FranchiseGroupId = group, ArticleId = -1 })));
        }

        [Fact]
        public void WebServiceAuth_RegistersOnFirstUseThenValidatesThePassword()
        {
            var user = StartFixture.NewCode("ws");

            // The first call for an unknown user registers the password and returns true. Later
            // calls only compare passwords.
            Assert.True(_support.RegisterAndValidateWebServiceAuth(user, "secret"));
            Assert.True(_support.RegisterAndValidateWebServiceAuth(user, "secret"));
            Assert.False(_support.RegisterAndValidateWebServiceAuth(user, "wrong"));
            // An unseen user with an empty password is expected to be refused rather than
            // registered.
            Assert.False(_support.RegisterAndValidateWebServiceAuth(StartFixture.NewCode("ws"), ""));
        }

        [Fact]
        public void WebServiceAccess_IsLoggedAndLoggingFollowsTheSetting()
        {
            var user = StartFixture.NewCode("ws");
            _support.RegisterWebServiceAccess(user, "10.0.0.1", "AddSale", "pos-1");

            // A fresh context from Store() reads the access row that the service logged.
            Assert.Contains(Store().Query<WebServiceAccess>(), a => a.UserName == user && a.ClientIp == "10.0.0.1" && a.Request == "AddSale");
            Assert.True(_support.EnabledLogWebServiceAccess());
        }
    }
}
