/*
 * Integration tests for the customer, franchise, group-staff, product, promotion and
 * exchange-option application services, each checking a save-and-read round trip, the filtered
 * query and count, and the business-rule codes refused input raises. Every service comes from the
 * shared "Start" fixture, and some tests write entities straight through the data context (cards,
 * points logs, marketing divisions) to set up states the services are then asked to read. Names,
 * codes and document numbers are built from StartFixture.NewCode and then used as filter values,
 * so the Single and Count assertions rely on no other row carrying the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Service;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Service.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Service.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Service.PromotionContext;
using Xunit;

namespace VallaLio.Solution.LoyaltyApplication.Tests
{
    /// <summary>
    /// Tests in the "Start" collection share one StartFixture instance, so every test here sees the
    /// same container and the same stored data.
    /// </summary>
    [Collection("Start")]
    public class CoreJobsTests
    {
        /// <summary>
        /// The UTC time zone in TimeZoneInfo's serialized form, given as the Value of the "Active"
        /// and "Available" promotion and exchange-option filters.
        /// </summary>
        private static readonly string Utc = TimeZoneInfo.Utc.ToSerializedString();
        private readonly StartFixture _fixture;
        private readonly ICustomerApplicationService _customers;
        private readonly IFranchiseApplicationService _franchises;
        private readonly IGroupApplicationService _group;
        private readonly IProductApplicationService _products;
        private readonly IPromotionApplicationService _promotions;
        private readonly IExchangeOptionApplicationService _options;

        public CoreJobsTests(StartFixture fixture)
        {
            _fixture = fixture;
            _customers = fixture.Resolve<ICustomerApplicationService>();
            _franchises = fixture.Resolve<IFranchiseApplicationService>();
            _group = fixture.Resolve<IGroupApplicationService>();
            _products = fixture.Resolve<IProductApplicationService>();
            _promotions = fixture.Resolve<IPromotionApplicationService>();
            _options = fixture.Resolve<IExchangeOptionApplicationService>();
        }

        /// <summary>
        /// Resolved by the application's context name on each read; tests keep it in a local so the
        /// entity they change is saved through the context it was read from.
        /// </summary>
        private IDataContext Data => _fixture.Container.Resolve<IDataContext>(LoyaltyApplicationStart.ContextName);

        /// <summary>
        /// Tests compare the rule code carried by the exception, not its message.
        /// </summary>
        private static string Code(BusinessRulesException e) => e.Code;

        /// <summary>
        /// UidSerie and UserName reuse the group code, so a second call with the same code repeats
        /// all three.
        /// </summary>
        private FranchiseGroupDto AddGroup(string code) =>
            _franchises.AddFranchiseGroup(new FranchiseGroupSaveDto { Code = code, Name = code, UidCode = "CUIT", UidSerie = code, UserName = code, Password = "p" });

        private FranchiseStaffDto AddStaff(Guid groupId, string serie) =>
            _franchises.AddFranchiseStaff(new FranchiseStaffSaveDto { FranchiseGroupId = groupId, UidCode = "DNI", UidSerie = serie, FirstName = "Ana", LastName = "Paz", UserName = serie });

        /// <summary>
        /// The card number is the document number itself, and the e-mail is built from it, which
        /// GetCustomerForMailing is later checked against.
        /// </summary>
        private CustomerDto AddCustomer(string serie, Guid? enrolledId = null) =>
            _customers.AddCustomer(new CustomerAddDto
            {
                Person = new PersonDto { UidCode = "DNI", UidSerie = serie, FirstName = "Luis", LastName = serie, Email = serie + "@mail" },
                CardNumber = serie, EnrolledId = enrolledId, UserName = "c" + serie, Password = "p"
            });

        [Fact]
        public void CustomersRegisterModifyGetQueryAndMail()
        {
            string serie = StartFixture.NewCode("C");
            var group = AddGroup(StartFixture.NewCode("G"));
            var staff = AddStaff(group.Id, StartFixture.NewCode("S"));
            // The customer is enrolled by the staff member's inner Staff id, not by the
            // franchise-staff id, and GetEnrolledStaff later returns that person.
            var customer = AddCustomer(serie, staff.Staff.Id);
            Assert.Equal(serie, customer.Card.Number);
            Assert.False(customer.VisedAndFiled);

            // The DTO returned by AddCustomer is edited and sent back whole, so ModifyCustomer
            // gets every other field unchanged.
            customer.Person.FirstName = "Luisa";
            customer.VisedAndFiled = true;
            _customers.ModifyCustomer(customer);
            Assert.Equal("Luisa", _customers.GetCustomer(customer.Id).Person.FirstName);
            Assert.True(_customers.GetCustomer("DNI", serie).VisedAndFiled);
            Assert.Equal(staff.Staff.Person.UidSerie, _customers.GetEnrolledStaff(customer.Id).UidSerie);

            // UidSerie is a string, so FilterBy keeps rows whose serie contains this value.
            var bySerie = new List<FilterInfo> { new FilterInfo { Spec = "UidSerie", Value = serie } };
            Assert.Equal(customer.Id, _customers.QueryCustomer(1, 10, null, bySerie).Single().Id);
            Assert.Equal(1, _customers.CountCustomer(bySerie));
            Assert.Equal(serie + "@mail", _customers.GetCustomerForMailing(bySerie).Single().Email);
            // An unknown id gives null here, whereas GetCustomerMovements with an unknown id
            // throws CustomerNotExists below.
            Assert.Null(_customers.GetCustomer(Guid.NewGuid()));
        }

        [Fact]
        public void CustomerRulesRefuseTakenDocumentAndCardAndShowLatestActiveCard()
        {
            string serie = StartFixture.NewCode("C");
            var customer = AddCustomer(serie);
            // Adding a customer again with the same DNI number fails before the card number is
            // checked.
            Assert.Equal(BusinessRulesCode.CustomerExists.Code, Code(Assert.Throws<BusinessRulesException>(() => AddCustomer(serie))));
            Assert.Equal(BusinessRulesCode.CardAlreadyAssigned.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _customers.AddNewCustomerCard(customer.Id, new CardDto { Number = serie }))));
            Assert.Equal(BusinessRulesCode.CustomerNotExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _customers.GetCustomerMovements(Guid.NewGuid()))));

            // A second card can be added under a new number; its DTO shows the new card.
            var second = _customers.AddNewCustomerCard(customer.Id, new CardDto { Number = serie + "B" });
            Assert.Equal(serie + "B", second.Card.Number);
            var data = Data;
            // The newer card is deactivated directly in the store, bypassing the services, to
            // reach a state no service call here produces.
            data.Query<Card>().Single(c => c.Number == serie + "B").DeactivatedDate = DateTimeOffset.UtcNow;
            data.SaveChanges();
            // With the newer card deactivated, the customer shows its first card again.
            Assert.Equal(serie, _customers.GetCustomer(customer.Id).Card.Number);
            // Filtering by the deactivated card's number still finds the customer, but the row
            // still shows the active card.
            Assert.Equal(serie, _customers.QueryCustomer(1, 10, null, new List<FilterInfo> { new FilterInfo { Spec = "CardNumber", Value = serie + "B" } }).Single().Card.Number);
        }

        [Fact]
        public void CustomerMovementsAllByDateAndByOperation()
        {
            var customer = AddCustomer(StartFixture.NewCode("C"));
            var data = Data;
            var owner = data.Query<Customer>().Single(c => c.Id == customer.Id);
            // Two dated points logs, +30 on 1 March and -10 on 5 March, give a balance of 30 - 10
            // = 20.
            var earned = new CustomerPointsLog { Customer = owner, Points = 30, LogDate = new DateTimeOffset(2024, 3, 1, 12, 0, 0, TimeSpan.Zero) };
            var spent = new CustomerPointsLog { Customer = owner, Points = -10, LogDate = new DateTimeOffset(2024, 3, 5, 12, 0, 0, TimeSpan.Zero) };
            // The logs are linked through a sale and an exchange so each movement carries an
            // operation; the branch office ids are random and not checked.
            data.Add(new Sale { Customer = owner, PointsLog = earned, SaleDate = earned.LogDate, BranchOfficeId = Guid.NewGuid() });
            var exchange = new Exchange { Customer = owner, PointsLog = spent, ExchangeDate = spent.LogDate, BranchOfficeId = Guid.NewGuid() };
            data.Add(exchange);
            data.SaveChanges();

            var all = _customers.GetCustomerMovements(customer.Id);
            Assert.Equal(20, all.Points);
            // Movements come in log-date order, the earned 30 before the spent -10.
            Assert.Equal(new[] { 30, -10 }, all.Movements.Select(m => m.Points));
            // A window from 1 to 4 March holds only the 1 March log, so only the +30 comes back.
            Assert.Equal(30, _customers.GetCustomerMovementsByDate(customer.Id, new DateTime(2024, 3, 1), new DateTime(2024, 3, 4)).Movements.Single().Points);
            // The exchange id exists only after SaveChanges; with the Exchange operation code it
            // selects the -10 log alone.
            var byCode = _customers.GetCustomerMovementsByCode(customer.Id, exchange.Id.ToString(), CodeConst.MovementOperationType.Exchange.Code);
            Assert.Equal(-10, byCode.Movements.Single().Points);
        }

        [Fact]
        public void FranchiseGroupsBranchOfficesAndStaff()
        {
            string code = StartFixture.NewCode("G");
            var group = AddGroup(code);
            var save = new FranchiseGroupSaveDto { Id = group.Id, Code = code, Name = "Renamed", UserName = code };
            // The save DTO carries the Id, so the same group is renamed rather than a new one
            // added.
            Assert.Equal("Renamed", _franchises.ModifyFranchiseGroup(save).Name);
            Assert.Equal(group.Id, _franchises.GetFranchiseGroup(code).Id);
            Assert.Equal("Renamed", _franchises.GetFranchiseGroup(group.Id).Name);
            var byCode = new FilterInfo { Spec = "Code", Value = code };
            Assert.Equal(group.Id, _franchises.QueryFranchiseGroup(1, 10, null, byCode).Single().Id);
            Assert.Equal(1, _franchises.CountFranchiseGroup(byCode));

            var office = _franchises.AddBranchOffice(new BranchOfficeDto { Code = code + "B", Name = "Office", FranchiseGroupId = group.Id });
            office.Name = "Centre";
            _franchises.ModifyBranchOffice(office);
            Assert.Equal("Centre", _franchises.GetBranchOffice(office.Id).Name);
            Assert.Equal(office.Id, _franchises.GetBranchOffice(code + "B").Id);
            // FranchiseGroupId is filtered by its Guid as a string, which FilterBy turns back into
            // a Guid with Guid.Parse.
            var ofGroup = new List<FilterInfo> { new FilterInfo { Spec = "FranchiseGroupId", Value = group.Id.ToString() } };
            Assert.Equal(office.Id, _franchises.QueryBranchOffice(1, 10, null, ofGroup).Single().Id);
            Assert.Equal(1, _franchises.CountBranchOffice(ofGroup));

            string serie = StartFixture.NewCode("S");
            var staff = AddStaff(group.Id, serie);
            // The modify DTO carries only the id, names and user name; the test checks only that
            // the first name changed.
            _franchises.ModifyFranchiseStaff(new FranchiseStaffSaveDto { Id = staff.Id, FirstName = "Eva", LastName = "Paz", UserName = serie });
            Assert.Equal("Eva", _franchises.GetFranchiseStaff(staff.Id).Staff.Person.FirstName);
            Assert.Equal(staff.Id, _franchises.GetFranchiseStaff("DNI", serie).Id);
            Assert.Equal(staff.Id, _franchises.QueryFranchiseStaff(group.Id, 1, 10, null).Single().Id);
            Assert.Equal(1, _franchises.CountFranchiseStaff(group.Id));
            // The staff member counts as a customer only once a customer holds the same DNI
            // number, which AddCustomer with the same serie creates.
            Assert.False(_franchises.GetFranchiseStaffCustomerInfo(staff.Id).IsCustomer);
            AddCustomer(serie);
            Assert.True(_franchises.GetFranchiseStaffCustomerInfo(staff.Id).IsCustomer);
        }

        [Fact]
        public void FranchiseRulesRefuseTakenCodesUnknownGroupsAndRepeatedStaff()
        {
            string code = StartFixture.NewCode("G");
            var group = AddGroup(code);
            // The office code equals the group's code; the first add succeeds, so group and office
            // codes do not clash with each other.
            _franchises.AddBranchOffice(new BranchOfficeDto { Code = code, FranchiseGroupId = group.Id });
            string serie = StartFixture.NewCode("S");
            AddStaff(group.Id, serie);

            // A repeated group code is refused with FranchiseGroupCodeExists.
            Assert.Equal(BusinessRulesCode.FranchiseGroupCodeExists.Code, Code(Assert.Throws<BusinessRulesException>(() => AddGroup(code))));
            // A second office with the same code in the same group is refused with
            // BranchOfficeCodeExists.
            Assert.Equal(BusinessRulesCode.BranchOfficeCodeExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _franchises.AddBranchOffice(new BranchOfficeDto { Code = code, FranchiseGroupId = group.Id }))));
            // A fresh code under a random group id isolates the missing-group rule from the
            // taken-code rule.
            Assert.Equal(BusinessRulesCode.FranchiseGroupNotExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _franchises.AddBranchOffice(new BranchOfficeDto { Code = code + "X", FranchiseGroupId = Guid.NewGuid() }))));
            Assert.Equal(BusinessRulesCode.FranchiseStaffExists.Code, Code(Assert.Throws<BusinessRulesException>(() => AddStaff(group.Id, serie))));
            // Unknown staff ids give null rather than an exception.
            Assert.Null(_franchises.GetFranchiseStaffCustomerInfo(Guid.NewGuid()));
        }

        [Fact]
        public void GroupStaffAndMarketingDivisions()
        {
            var data = Data;
            string name = StartFixture.NewCode("D");
            // Marketing divisions are written straight into the store; the service only lists
            // them.
            data.Add(new GroupMarketingDivision { Name = name });
            data.SaveChanges();
            Assert.Contains(_group.GetGroupMarketingDivisions(), d => d.Name == name);

            string serie = StartFixture.NewCode("S");
            var chief = _group.AddGroupStaff(new GroupStaffSaveDto { UidCode = "DNI", UidSerie = StartFixture.NewCode("S"), FirstName = "Jefa", UserName = StartFixture.NewCode("U") });
            var staff = _group.AddGroupStaff(new GroupStaffSaveDto { UidCode = "DNI", UidSerie = serie, FirstName = "Ana", UserName = serie, DependOfId = chief.Id });
            Assert.Equal(chief.Id, staff.DependOfId);
            // The save DTO leaves DependOfId null, and the next assertion shows modify stores that
            // null, dropping the chief link.
            _group.ModifyGroupStaff(new GroupStaffSaveDto { Id = staff.Id, FirstName = "Eva", UserName = serie });
            Assert.Null(_group.GetGroupStaff(staff.Id).DependOfId);
            Assert.Equal("Eva", _group.GetGroupStaff(staff.Id).Staff.Person.FirstName);
            // Filtering on "Id" sends the Guid as text, which FilterBy parses to match exactly.
            var byId = new FilterInfo { Spec = "Id", Value = staff.Id.ToString() };
            Assert.Equal(staff.Id, _group.QueryGroupStaff(1, 10, null, byId).Single().Id);
            Assert.Equal(1, _group.CountGroupStaff(byId));
            Assert.False(_group.GetGroupStaffCustomerInfo(staff.Id).IsCustomer);
            AddCustomer(serie);
            Assert.True(_group.GetGroupStaffCustomerInfo(staff.Id).IsCustomer);

            Assert.Equal(BusinessRulesCode.GroupStaffExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _group.AddGroupStaff(new GroupStaffSaveDto { UidCode = "DNI", UidSerie = serie }))));
            // A new DNI number keeps the repeated-staff rule out of the way, so only the unknown
            // DependOfId can cause GroupStaffNotExists.
            Assert.Equal(BusinessRulesCode.GroupStaffNotExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _group.AddGroupStaff(new GroupStaffSaveDto { UidCode = "DNI", UidSerie = "X" + serie, DependOfId = Guid.NewGuid() }))));
        }

        [Fact]
        public void ProductsAndProductGroups()
        {
            string tag = StartFixture.NewCode("P");
            // Three groups are made: child under root, and spare with no parent; every name starts
            // with the tag so a Name filter picks all of them.
            var root = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Root" });
            var child = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Child", ParentProductGroupId = root.Id });
            var spare = _products.AddProductGroup(new ProductGroupDto { Name = tag + "Spare" });
            var cola = _products.AddProduct(new ProductDto { Name = tag + "Cola", ProductGroupId = child.Id, Points = 10 });
            _products.AddProduct(new ProductDto { Name = tag + "Beer", ProductGroupId = root.Id, Points = 20 });

            cola.Points = 15;
            _products.ModifyProduct(cola);
            Assert.Equal(15, _products.GetProduct(cola.Id).Points);
            spare.Name = tag + "Unused";
            Assert.Equal(tag + "Unused", _products.ModifyProductGroup(spare).Name);
            Assert.Equal(child.Id, _products.GetProductGroup(root.Id).ChildProductGroup.Single().Id);

            // Name contains the tag, so the filter matches both products and all three groups,
            // "Unused" included after the rename.
            var byName = new FilterInfo { Spec = "Name", Value = tag };
            // Sorted by points descending, Beer (20) comes before Cola (15 after the change), and
            // page 1 of size 1 keeps only Beer.
            Assert.Equal(tag + "Beer", _products.QueryProduct(1, 1, new[] { new SortInfo { Field = "Points", Direction = OrderDirection.Descending } }, byName).Single().Name);
            Assert.Equal(2, _products.CountProduct(byName));
            // Three groups match: root, child and spare renamed to "Unused".
            Assert.Equal(3, _products.CountProductGroup(byName));
            // A page size of 0 returns every row; the result holds only the two parentless groups,
            // root and spare, and child shows up under root's ChildProductGroup instead.
            var tree = _products.QueryProductGroup(1, 0, null, byName);
            Assert.Equal(new[] { root.Id, spare.Id }, tree.Select(g => g.Id));

            // Removing root returns false rather than throwing; spare, which has no products and
            // no child groups, returns true.
            Assert.False(_products.RemoveProductGroup(root));
            Assert.True(_products.RemoveProductGroup(spare));
            // Once spare is removed, reading it throws ProductGroupNotExists, while GetProduct
            // with an unknown id below returns null.
            Assert.Equal(BusinessRulesCode.ProductGroupNotExists.Code, Code(Assert.Throws<BusinessRulesException>(() => _products.GetProductGroup(spare.Id))));
            Assert.Equal(BusinessRulesCode.ProductGroupNotExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _products.AddProduct(new ProductDto { Name = tag, ProductGroupId = -1 }))));
            Assert.Null(_products.GetProduct(-1));
        }

        [Fact]
        public void PromotionsWithGroupAndDetailCounts()
        {
            string tag = StartFixture.NewCode("M");
            var promotion = _promotions.AddPromotion(new PromotionDto
            {
                Name = tag, Price = 5, ActivatedDate = DateTimeOffset.UtcNow, ValidSinceDate = DateTime.UtcNow.Date.AddDays(-1), ValidToDate = DateTime.UtcNow.Date.AddDays(1),
                ValidSinceMinute = 0, ValidToMinute = 1440, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true,
                Groups = new List<PromotionGroupDto> { new PromotionGroupDto { UnitPrice = 2, Details = new List<PromotionDetailDto> { new PromotionDetailDto { ProductId = 1 }, new PromotionDetailDto { ProductId = 2 } } } }
            });
            // The promotion saved one group and that group saved both details.
            Assert.Equal(1, _promotions.CountPromotionGroup(promotion.Id));
            Assert.Equal(2, _promotions.CountPromotionDetail(promotion.Groups.Single().Id));

            promotion.Description = "Two for one";
            _promotions.ModifyPromotion(promotion);
            Assert.Equal("Two for one", _promotions.GetPromotion(promotion.Id).Description);
            var byName = new FilterInfo { Spec = "Name", Value = tag };
            Assert.Equal(promotion.Id, _promotions.QueryPromotion(1, 10, null, byName).Single().Id);
            Assert.Equal(1, _promotions.CountPromotion(byName));
            // Page 1 of Int32.MaxValue rows skips Math.Max(1 - 1, 0) * Int32.MaxValue = 0 rows, so
            // the paging arithmetic cannot overflow and every matching promotion comes back.
            Assert.Contains(_promotions.QueryPromotion(1, int.MaxValue, null, new FilterInfo { Spec = "Active", Value = Utc }), p => p.Id == promotion.Id);
            Assert.Null(_promotions.GetPromotion(-1));
        }

        [Fact]
        public void PromotionAndExchangeOptionFiltersKeepOnlyActivatedAndInForce()
        {
            string tag = StartFixture.NewCode("M");
            var today = DateTime.UtcNow.Date;
            // Activated and valid on every weekday, but its validity ended yesterday.
            var expired = _promotions.AddPromotion(new PromotionDto { Name = tag, ActivatedDate = DateTimeOffset.UtcNow, ValidSinceDate = today.AddDays(-9), ValidToDate = today.AddDays(-1), ValidToMinute = 1440, Sunday = true, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true });
            // Valid today and tomorrow on every weekday, but never activated.
            var inactive = _promotions.AddPromotion(new PromotionDto { Name = tag, ValidSinceDate = today, ValidToDate = today.AddDays(1), ValidToMinute = 1440, Sunday = true, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true });
            // Activated and valid today, but no weekday flag is set.
            var offDay = _promotions.AddPromotion(new PromotionDto { Name = tag, ActivatedDate = DateTimeOffset.UtcNow, ValidSinceDate = today, ValidToDate = today.AddDays(1), ValidToMinute = 1440 });
            var available = _promotions.QueryPromotion(1, int.MaxValue, null, new FilterInfo { Spec = "Available", Value = Utc }).Select(p => p.Id).ToList();
            var active = _promotions.QueryPromotion(1, int.MaxValue, null, new FilterInfo { Spec = "Active", Value = Utc }).Select(p => p.Id).ToList();
            Assert.DoesNotContain(expired.Id, available);
            Assert.DoesNotContain(inactive.Id, available);
            // The off-day promotion still counts as available, so "Available" does not look at the
            // weekday flags.
            Assert.Contains(offDay.Id, available);
            // "Active" does look at the weekday flags, so the promotion with none set is left out.
            Assert.DoesNotContain(offDay.Id, active);

            // An option valid from today to today; without ActivatedDate it is not yet available.
            var option = _options.AddExchangeOption(new ExchangeOptionDto { Name = tag, ValidSinceDate = today, ValidToDate = today });
            var byAvailable = new FilterInfo { Spec = "Available", Value = Utc };
            // Page 1 of Int32.MaxValue rows lists every available option, so absence here comes
            // from the filter alone.
            Assert.DoesNotContain(_options.QueryExchangeOption(1, int.MaxValue, null, byAvailable), o => o.Id == option.Id);
            // Only the activation date changes; the one-day window of today then counts as in
            // force.
            option.ActivatedDate = DateTimeOffset.UtcNow;
            _options.ModifyExchangeOption(option);
            Assert.Contains(_options.QueryExchangeOption(1, int.MaxValue, null, byAvailable), o => o.Id == option.Id);
        }

        [Fact]
        public void ExchangeOptions()
        {
            string tag = StartFixture.NewCode("E");
            var option = _options.AddExchangeOption(new ExchangeOptionDto { Name = tag, Points = 100, ValidSinceDate = DateTime.UtcNow.Date, ValidToDate = DateTime.UtcNow.Date.AddDays(30) });
            option.Points = 80;
            _options.ModifyExchangeOption(option);
            Assert.Equal(80, _options.GetExchangeOption(option.Id).Points);
            var byName = new FilterInfo { Spec = "Name", Value = tag };
            Assert.Equal(option.Id, _options.QueryExchangeOption(1, 10, null, byName).Single().Id);
            Assert.Equal(1, _options.CountExchangeOption(byName));
            Assert.Null(_options.GetExchangeOption(-1));
            // Modifying an unknown id throws, while reading one returns null.
            Assert.Equal(BusinessRulesCode.ExchangeOptionNotExists.Code,
                Code(Assert.Throws<BusinessRulesException>(() => _options.ModifyExchangeOption(new ExchangeOptionDto { Id = -1 }))));
        }
    }
}
