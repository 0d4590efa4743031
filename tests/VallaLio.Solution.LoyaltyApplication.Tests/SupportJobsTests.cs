/*
 * Tests the support application service against one shared container: the "Start" collection gives
 * every test the same fixture, whose data context is cleared once and then keeps what each test
 * stores. Because records from other tests stay visible, each test builds its codes and document
 * series with NewCode and asserts only on its own rows. Most tests go through the service alone.
 * Telcos and persons are written straight to a data context from ServiceHelper.CreateDataContext
 * and then expected to be readable through the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;
using VallaLio.Solution.LoyaltyApplication.Service;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.CalendarContext;
using VallaLio.Solution.LoyaltyApplication.Service.LoggContext;
using VallaLio.Solution.LoyaltyApplication.Service.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Service.SupportContext;
using Xunit;

namespace VallaLio.Solution.LoyaltyApplication.Tests
{
    [Collection("Start")]
    public class SupportJobsTests
    {
        private readonly StartFixture _fixture;
        private readonly ISupportApplicationService _support;

        /// <summary>
        /// xUnit passes the one shared fixture instance here, so the resolved service and its data
        /// persist for the whole test collection.
        /// </summary>
        public SupportJobsTests(StartFixture fixture)
        {
            _fixture = fixture;
            _support = fixture.Resolve<ISupportApplicationService>();
        }

        /// <summary>
        /// Every call gets a fresh "L" code, while the name may repeat. Each location is a city
        /// carrying one PhoneCodeArea attribute with value "351", which later tests read back.
        /// </summary>
        private LocationDto AddLocation(string name, int? parentId = null)
        {
            return _support.AddLocation(new LocationDto { Code = StartFixture.NewCode("L"), Name = name, ParentLocationId = parentId,
                LocationTypeCode = CodeConst.LocationType.City.Code, Attributes = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code, Value = "351" } } });
        }

        [Fact]
        public void AddLocationThenGetByIdAndCodeWithParentsAndAttributes()
        {
            var country = AddLocation("Country");
            var city = AddLocation("City", country.Id);

            // Looking a location up by id is expected to fill in both its parent and its
            // attributes.
            var byId = _support.GetLocation(city.Id);
            Assert.Equal(country.Code, byId.ParentLocation.Code);
            Assert.Equal("351", byId.Attributes.Single().Value);
            Assert.Equal(city.Id, _support.GetLocation(city.Code).Id);
            // NewCode codes always begin with "L", so "none" can never match a stored location and
            // the lookup must return null.
            Assert.Null(_support.GetLocation("none"));
        }

        [Fact]
        public void AddLocationRefusesTakenCodeAndUnknownParent()
        {
            var location = AddLocation("Taken");
            // Reusing an existing code is refused before any other field is checked, so this DTO
            // needs no name or type.
            Assert.Equal(BusinessRulesCode.LocationCodeExists.Code,
                Assert.Throws<BusinessRulesException>(() => _support.AddLocation(new LocationDto { Code = location.Code })).Code);
            // The code is fresh here, so only the parent id -1, which no location has, can cause
            // the LocationNotExists refusal.
            Assert.Equal(BusinessRulesCode.LocationNotExists.Code,
                Assert.Throws<BusinessRulesException>(() => _support.AddLocation(new LocationDto { Code = StartFixture.NewCode("L"), ParentLocationId = -1 })).Code);
        }

        [Fact]
        public void QueryChildrenLocationSortedAndRoots()
        {
            var parent = AddLocation("Parent");
            AddLocation("B", parent.Id);
            AddLocation("A", parent.Id);

            // "B" is added before "A", yet with the flag set the children are expected in name
            // order.
            Assert.Equal(new[] { "A", "B" }, _support.QueryChildrenLocation(parent.Id, true).Select(l => l.Name));
            // With no arguments the query is expected to return top-level locations, and the
            // parent was stored without a parent of its own.
            Assert.Contains(_support.QueryChildrenLocation(), l => l.Id == parent.Id);
        }

        [Fact]
        public void QueryLocationFiltersSortsAndPages()
        {
            // Both locations share a name, so only the id sort or the code filter can tell them
            // apart.
            var first = AddLocation("Page");
            var second = AddLocation("Page");
            var sort = new List<SortInfo> { new SortInfo { Field = "Id", Direction = OrderDirection.Descending } };
            var filter = new List<FilterInfo> { new FilterInfo { Spec = "Code", Value = second.Code } };

            // Page 1 with size 1 under an Id-descending sort must yield the newer row, so ids are
            // expected to grow with insertion.
            Assert.Equal(second.Id, _support.QueryLocation(1, 1, sort).Single().Id);
            Assert.Equal(second.Id, _support.QueryLocation(1, 10, sort, filter).Single().Id);
        }

        [Fact]
        public void QueryUidTypeComesFromMembership()
        {
            Assert.Contains(_support.QueryUidType(), t => t.Code == "DNI");
        }

        [Fact]
        public void QueryTelcoReadsTheStoredCompanies()
        {
            // The Telco goes straight into a data context, and the assertion relies on QueryTelco
            // seeing that saved row.
            var ctx = ServiceHelper.CreateDataContext();
            var code = StartFixture.NewCode("T");
            ctx.Add(new Telco { Code = code, Name = code });
            ctx.SaveChanges();

            Assert.Contains(_support.QueryTelco(), t => t.Code == code);
        }

        [Fact]
        public void AddGetAndQueryLogg()
        {
            var user = StartFixture.NewCode("U");
            // The user name is unique, so filtering on it isolates these two log entries from the
            // rest of the run.
            var first = _support.AddLogg(new LoggAddDto { UserName = user, OperationCode = "LOGIN", OperationDetail = "<a/>" });
            var second = _support.AddLogg(new LoggAddDto { UserName = user, OperationCode = "LOGOUT", OperationDetail = "<b/>" });

            Assert.Equal("<a/>", _support.GetLogg(first.Id).OperationDetail);
            // The sort is null here, and the newer entry is expected first.
            Assert.Equal(new[] { second.Id, first.Id }, _support.QueryLogg(1, 10, null, new FilterInfo { Spec = "UserName", Value = user }).Select(l => l.Id));
            var ascending = new[] { new SortInfo { Field = "Id", Direction = OrderDirection.Ascending } };
            // An explicit ascending sort with page size 1 should return only the older entry.
            Assert.Equal(first.Id, _support.QueryLogg(1, 1, ascending, new FilterInfo { Spec = "UserName", Value = user }).Single().Id);
        }

        [Fact]
        public void AddCalendarKeepsTheDate()
        {
            // The time part 10:30 is expected to be dropped, leaving only the midnight date.
            var calendar = _support.AddCalendar(new CalendarDto { CalendarDate = new DateTime(2024, 7, 9, 10, 30, 0), CalendarDateType = "HOLIDAY" });

            Assert.True(calendar.Id > 0);
            Assert.Equal(new DateTime(2024, 7, 9), calendar.CalendarDate);
        }

        [Fact]
        public void GetPersonByIdDocumentAndWithType()
        {
            var person = StorePerson(true);

            Assert.Equal("Ana", _support.GetPerson(person.Id).FirstName);
            Assert.Equal(person.Id, _support.GetPerson(person.UidCode, person.UidSerie).Id);
            var withType = _support.GetPersonWithType(person.UidCode, person.UidSerie);
            // StorePerson(true) attached a Customer, which should make the person count as a
            // customer but not as staff.
            Assert.True(withType.IsCustomer);
            Assert.False(withType.IsStaff);
            Assert.Null(_support.GetPersonWithType("DNI", "none"));
        }

        [Fact]
        public void PersonServiceGetsAndModifies()
        {
            var persons = _fixture.Resolve<IPersonApplicationService>();
            var person = StorePerson(false);
            var city = AddLocation("Home");

            var info = persons.GetPerson(person.UidCode, person.UidSerie);
            info.LastName = "Paz";
            info.Address = new AddressDto { Street = "San Martin", StreetNumber = "12", LocationId = city.Id };
            persons.ModifyPerson(info);

            var modified = persons.GetPerson(person.Id);
            Assert.Equal("Paz", modified.LastName);
            Assert.Equal(city.Id, modified.Address.LocationId);
            // Modifying an id that matches no person is expected to return null rather than throw.
            Assert.Null(persons.ModifyPerson(new PersonDto { Id = Guid.NewGuid() }));
        }

        /// <summary>
        /// Seeds a person directly, under a unique DNI series. When customer is true, the Customer
        /// row points back at the same Person, so both sides of the link are set before saving.
        /// </summary>
        private static Person StorePerson(bool customer)
        {
            var ctx = ServiceHelper.CreateDataContext();
            var person = new Person { UidCode = "DNI", UidSerie = StartFixture.NewCode("S"), FirstName = "Ana", LastName = "Diaz" };
            if (customer)
                person.Customer = new Customer { Person = person, CreatedDate = DateTimeOffset.Now };
            ctx.Add(person);
            ctx.SaveChanges();
            return person;
        }
    }
}
