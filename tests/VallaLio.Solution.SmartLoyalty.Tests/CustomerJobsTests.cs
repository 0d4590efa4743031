/*
 * Exercises the customer application service, covering registration, lookups, paged queries,
 * mailing lists, cards, the points log with its movement views, refusals, and the call-centre
 * lookup over pending cards. Branch offices are written straight into the data context registered
 * under SmartLoyaltyStart.ContextName, and customers go through AddCustomer. Both helpers are
 * internal static so that FranchiseGroupJobsTests can reuse them. Each test uses a NewCode tag as
 * document serie, last name and card prefix, so the filters match only its own customers.
 */
using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CallCenterProviderContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    [Collection("Start")]
    public class CustomerJobsTests
    {
        /// <summary>
        /// Kept for direct access to the container, used to reach the data context.
        /// </summary>
        private readonly StartFixture _start;
        private readonly ICustomerApplicationService _customers;

        public CustomerJobsTests(StartFixture start)
        {
            _start = start;
            _customers = start.Resolve<ICustomerApplicationService>();
        }

        /// <summary>A branch office stored directly (its own jobs belong to the franchise service).</summary>
        internal static BranchOffice NewBranchOffice(StartFixture start, string code)
        {
            // The context is resolved by name, so rows saved here land in the same store the
            // services read.
            var ctx = start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
            var office = new BranchOffice { Code = code, Name = "Office " + code, ActivatedDate = DateTimeOffset.UtcNow };
            ctx.Add(office);
            ctx.SaveChanges();
            return office;
        }

        /// <summary>
        /// Registers a customer with document "DNI"/tag, last name tag, card number tag + "-1" and
        /// password "secret", at the given office; the email is optional.
        /// </summary>
        internal static CustomerDto NewCustomer(ICustomerApplicationService customers, string tag, Guid branchOfficeId, string email = null)
        {
            return customers.AddCustomer(new CustomerAddDto
            {
                Person = new PersonDto { UidCode = "DNI", UidSerie = tag, FirstName = "Ana", LastName = tag, Email = email },
                CardNumber = tag + "-1",
                RegisterById = branchOfficeId,
                Password = "secret"
            });
        }

        [Fact]
        public void RegisterModifyFindQueryAndMailCustomers()
        {
            string tag = StartFixture.NewCode("C");
            Guid office = NewBranchOffice(_start, tag).Id;
            // Only Ana has an email at first, which decides the first mailing-list check.
            CustomerDto ana = NewCustomer(_customers, tag + "A", office, "ana@example.com");
            CustomerDto bob = NewCustomer(_customers, tag + "B", office);

            // The card given at registration becomes the active card.
            Assert.Equal(tag + "A-1", ana.ActiveCard.Number);
            Assert.Equal(ana.Id, _customers.GetCustomer("DNI", tag + "A").Id);
            Assert.Equal(tag + "B", _customers.GetCustomer(bob.Id).Person.LastName);
            // An unknown document gives null rather than an exception.
            Assert.Null(_customers.GetCustomer("DNI", tag + "X"));

            var filter = new[] { new FilterInfo { Spec = "LastName", Value = tag } };
            var sort = new[] { new SortInfo { Field = "Person.LastName", Direction = OrderDirection.Descending } };
            // LastName is filtered by the tag, so tag+"A" and tag+"B" both match; sorting
            // descending puts Bob before Ana.
            Assert.Equal(new[] { bob.Id, ana.Id }, _customers.QueryCustomer(0, 10, sort, filter).Select(c => c.Id));
            // With page size 1, page 2 holds the second row of that order, Ana.
            Assert.Equal(new[] { ana.Id }, _customers.QueryCustomer(2, 1, sort, filter).Select(c => c.Id));
            Assert.Equal(2, _customers.CountCustomer(filter));
            Assert.Equal(1, _customers.CountCustomer(new[] { new FilterInfo { Spec = "CardNumber", Value = tag + "B-1" } }));

            // Without paging, only customers that have an email are listed: just Ana so far.
            Assert.Equal(new[] { "ana@example.com" }, _customers.GetCustomerForMailing(filter).Select(c => c.Email));
            bob.Person.Email = "bob@example.com";
            _customers.ModifyCustomer(bob);
            // Page 0 of size 1 holds Bob, first by descending last name, while TotalCount still
            // counts both matches.
            CustomerMailingListDto page = _customers.GetCustomerForMailing(0, 1, sort, filter);
            Assert.Equal(2, page.TotalCount);
            Assert.Equal(new[] { "bob@example.com" }, page.Customers.Select(c => c.Email));
            // Null paging and sorting returns every match.
            Assert.Equal(2, _customers.GetCustomerForMailing(null, null, null, filter).Customers.Count);

            // The campaign benefit of the settings (50 points) is granted on the first modification only.
            CustomerDto modified = _customers.ModifyCustomer(bob);
            // Bob was already modified above, and this call returns the stored points.
            Assert.Equal(50, modified.Points);
            // Single checks that the second modification added no further log entry.
            Assert.Equal("Welcome campaign: data completed", _customers.GetCustomerPoingLog(bob.Id).Single().Note);
            Assert.Equal(1, _customers.GetCardsAmount(bob.Id));
        }

        [Fact]
        public void AddCardsAndReadTheirHistoryAndInformation()
        {
            string tag = StartFixture.NewCode("C");
            BranchOffice office = NewBranchOffice(_start, tag);
            CustomerDto customer = NewCustomer(_customers, tag, office.Id);

            // The newly added card takes over as the active card.
            CustomerDto changed = _customers.AddCustomerCard(customer.Id, new CardDto { Number = tag + "-2", BranchOfficeId = office.Id, ValidSince = DateTime.UtcNow.Date });
            Assert.Equal(tag + "-2", changed.ActiveCard.Number);
            // Sorted before comparing, since the service's order is not asserted.
            Assert.Equal(new[] { tag + "-1", tag + "-2" }, _customers.GetCustomerCardList("DNI", tag).Select(c => c.Number).OrderBy(n => n));
            Assert.Equal(2, _customers.GetCardsAmount(customer.Id));

            var history = _customers.GetCustomerHistoryCard("DNI", tag);
            // Each history entry names its office as code, " / ", then name; for tag C7 that is
            // "C7 / Office C7".
            Assert.All(history, h => Assert.Equal(tag + " / Office " + tag, h.BranchOffice));

            CardInfoDto info = _customers.GetCardInfo(tag + "-2");
            Assert.Equal(customer.Id, info.CustomerId);
            Assert.Equal(tag, info.UidSerie);
            // An unknown card number gives null.
            Assert.Null(_customers.GetCardInfo(tag + "-9"));

            // The first activated card is the one from registration, and its ActivatedDate matches
            // the date lookup below.
            CardInfoDto first = _customers.GetFirstActivatedCard("DNI", tag);
            Assert.Equal(tag + "-1", first.Number);
            Assert.Equal(first.ActivatedDate, _customers.GetActivatedDateCard("DNI", tag));
        }

        [Fact]
        public void GiftPointsLogAndMovements()
        {
            string tag = StartFixture.NewCode("C");
            Guid office = NewBranchOffice(_start, tag).Id;
            Guid id = NewCustomer(_customers, tag, office).Id;
            // A fixed UTC noon reference, so the date windows below do not depend on when the test
            // runs.
            var day = new DateTimeOffset(2024, 3, 10, 12, 0, 0, TimeSpan.Zero);

            Assert.True(_customers.AddGiftPointsToCustomer(id, "Birthday", 100, day.AddDays(-5), "gift"));
            Assert.True(_customers.AddGiftPointsToCustomer(id, "Birthday", 30, day));
            // Negative points are accepted; the log keeps the three entries in the order they were
            // added.
            Assert.True(_customers.AddGiftPointsToCustomer(id, "Manual", -20, day.AddDays(5)));
            Assert.Equal(new[] { 100, 30, -20 }, _customers.GetCustomerPoingLog(id).Select(l => l.Points));

            CustomerMovementsDto last = _customers.GetCustomerMovements(id, 2);
            // Points is the running total 100 + 30 - 20 = 110; the two movements come newest
            // first, -20 then 30.
            Assert.Equal(110, last.Points);
            Assert.Equal(new[] { -20, 30 }, last.Movements.Select(m => m.Points));

            var byDate = _customers.GetCustomerMovementsByDate(id, day.UtcDateTime.AddDays(-1), day.UtcDateTime.AddDays(1));
            // The window from one day before to one day after the reference holds only the
            // 30-point gift.
            Assert.Equal(new[] { 30 }, byDate.Movements.Select(m => m.Points));

            CustomerPointsBalanceDto balance = _customers.GetCustomerMovementsWithBalanceByDate(id, day.UtcDateTime.AddDays(-1), day.UtcDateTime.AddDays(10));
            // The 100 points from five days before the window form the initial balance; then 100 +
            // 30 = 130 and 130 - 20 = 110, which is also the final balance.
            Assert.Equal(100, balance.InitialBalance);
            Assert.Equal(new[] { 130, 110 }, balance.Movements.Select(m => m.Balance));
            Assert.Equal(110, balance.FinalBalance);

            // A movement made by a sale is found by the sale's id.
            int logId = _customers.GetCustomerPoingLog(id).First().Id;
            var ctx = _start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
            // Links the sale to the first log entry, the 100-point gift, so lookup by the sale's
            // id returns that movement.
            var sale = new Sale { CustomerId = id, PointsLogId = logId, SaleDate = day, BranchOfficeId = office };
            ctx.Add(sale);
            ctx.SaveChanges();
            var bySale = _customers.GetCustomerMovementsByCode(id, sale.Id.ToString(), "Sale");
            Assert.Equal(new[] { 100 }, bySale.Movements.Select(m => m.Points));
        }

        [Fact]
        public void RefusesRepeatedDocumentOrCardAndMissingCustomerOrMovements()
        {
            string tag = StartFixture.NewCode("C");
            Guid office = NewBranchOffice(_start, tag).Id;
            CustomerDto customer = NewCustomer(_customers, tag, office);

            Assert.Equal("CustomerExists", Assert.Throws<BusinessRulesException>(() => NewCustomer(_customers, tag, office)).Code);
            Assert.Equal("CardAlreadyAssigned", Assert.Throws<BusinessRulesException>(
                () => _customers.AddCustomerCard(customer.Id, new CardDto { Number = tag + "-1" })).Code);
            // A customer without any points log entries is refused with MovementsNotExists, which
            // is different from an unknown customer.
            Assert.Equal("MovementsNotExists", Assert.Throws<BusinessRulesException>(() => _customers.GetCustomerMovements(customer.Id, 5)).Code);
            Assert.Equal("CustomerNotExists", Assert.Throws<BusinessRulesException>(() => _customers.GetCustomerMovements(Guid.NewGuid(), 5)).Code);
            // Gifts to an unknown customer report false instead of throwing; so does a call that
            // leaves out the points argument.
            Assert.False(_customers.AddGiftPointsToCustomer(Guid.NewGuid(), "Birthday", 10));
            Assert.False(_customers.AddGiftPointsToCustomer(customer.Id, "Birthday"));
        }

        [Fact]
        public void CallCentreReportsPendingSignUpAndRefusesTheOtherCases()
        {
            var callCentre = _start.Resolve<ICallCenterProviderApplicationService>();
            string tag = StartFixture.NewCode("C");
            Guid office = NewBranchOffice(_start, tag).Id;
            // A pending card records the card and document without a customer.
            _customers.AddCustomerCardPending(new CustomerCardPendingDto { CardNumber = tag + "-P", UidCode = "DNI", UidSerie = tag + "P", BranchOfficeId = office });

            // For a pending document, the call centre returns the card number with Pending set and
            // no customer.
            CallCenterProviderCustomerResponse pending = callCentre.GetCustomer("DNI", tag + "P");
            Assert.True(pending.Pending);
            Assert.Equal(tag + "-P", pending.CardNumber);
            Assert.Null(pending.Customer);

            // A document with neither a pending card nor a customer is refused.
            Assert.Equal("CustomerNotExists", Assert.Throws<BusinessRulesException>(() => callCentre.GetCustomer("DNI", tag + "X")).Code);

            // The pending card goes to a customer registered under another document.
            _customers.AddCustomer(new CustomerAddDto { Person = new PersonDto { UidCode = "DNI", UidSerie = tag + "Q" }, CardNumber = tag + "-P", RegisterById = office });
            // Once the pending card belongs to a customer under another document, looking up the
            // old document is refused with NotCustomerForUid.
            Assert.Equal("NotCustomerForUid", Assert.Throws<BusinessRulesException>(() => callCentre.GetCustomer("DNI", tag + "P")).Code);
            CallCenterProviderCustomerResponse found = callCentre.GetCustomer("DNI", tag + "Q");
            // The new document now resolves to that customer and reports the former pending card
            // number.
            Assert.False(found.Pending);
            Assert.Equal(tag + "Q", found.Customer.Person.UidSerie);
            Assert.Equal(tag + "-P", found.CardNumber);
        }
    }
}
