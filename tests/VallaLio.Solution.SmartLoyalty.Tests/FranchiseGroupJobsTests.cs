/*
 * Exercises the franchise service (franchise groups, branch offices, activation state,
 * manual-exchange windows and franchise staff) and the group service (group staff and mass points
 * assignment). Adding a franchise group or staff member also creates a user account, which the
 * tests read back through the membership user-management service, including after modifications.
 * Customers for the IsCustomer and points checks are made with the CustomerJobsTests helpers.
 * Every test keys its rows on a fresh NewCode tag, so code filters and counts see only its own
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Service.GroupContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    [Collection("Start")]
    public class FranchiseGroupJobsTests
    {
        /// <summary>
        /// Needed for the CustomerJobsTests helpers, which take the fixture.
        /// </summary>
        private readonly StartFixture _start;
        private readonly IFranchiseApplicationService _franchise;
        private readonly IGroupApplicationService _group;
        private readonly IUserManagementApplicationService _users;

        public FranchiseGroupJobsTests(StartFixture start)
        {
            _start = start;
            _group = start.Resolve<IGroupApplicationService>();
            _franchise = start.Resolve<IFranchiseApplicationService>();
            _users = start.Resolve<IUserManagementApplicationService>();
        }

        private FranchiseGroupDto NewGroup(string code)
        {
            return _franchise.AddFranchiseGroup(new FranchiseGroupSaveDto { Code = code, Name = code + " group", UserName = code, Password = "p", Email = code + "@x" });
        }

        [Fact]
        public void FranchiseGroups()
        {
            string tag = StartFixture.NewCode("FG");
            var group = NewGroup(tag);
            // Adding the group created a user account named after the code.
            Assert.Equal(tag, _users.GetUser(group.UserId).UserName);

            // No Password is given here, and the check below expects the stored password to stay
            // "p" while the user name and email change.
            _franchise.ModifyFranchiseGroup(new FranchiseGroupSaveDto { Id = group.Id, Code = tag + "M", Name = "Renamed", UserName = tag + "u", Email = "m@x" });
            Assert.Equal("Renamed", _franchise.GetFranchiseGroup(group.Id).Name);
            // The lookup by the new code finds the renamed group.
            Assert.Equal(group.Id, _franchise.GetFranchiseGroup(tag + "M").Id);
            var user = _users.GetUser(group.UserId);
            Assert.Equal(new[] { tag + "u", "m@x", "p" }, new[] { user.UserName, user.Email, user.Password });

            // The "Code" filter matches the tag even though the code is now tag + "M".
            var filter = new FilterInfo { Spec = "Code", Value = tag };
            Assert.Equal(group.Id, _franchise.QueryFranchiseGroup(0, 10, null, filter).Single().Id);
            Assert.Equal(1, _franchise.CountFranchiseGroup(filter));
        }

        [Fact]
        public void FranchiseGroupAndBranchOfficeCodesAreUnique()
        {
            string tag = StartFixture.NewCode("FU");
            var group = NewGroup(tag);
            var other = NewGroup(tag + "O");
            Assert.Equal("FranchiseGroupCodeExists", Assert.Throws<BusinessRulesException>(() => NewGroup(tag)).Code);
            // Changing another group's code to one already taken is refused with the same code as
            // a duplicate add.
            Assert.Equal("FranchiseGroupCodeExists", Assert.Throws<BusinessRulesException>(() => _franchise.ModifyFranchiseGroup(
                new FranchiseGroupSaveDto { Id = other.Id, Code = tag, UserName = tag + "O" })).Code);

            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag, FranchiseGroupId = group.Id });
            Assert.Equal("BranchOfficeCodeExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag, FranchiseGroupId = group.Id })).Code);
            // An office under an unknown group is refused, and so is moving an existing office to
            // one.
            Assert.Equal("FranchiseGroupNotExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag + "X", FranchiseGroupId = Guid.NewGuid() })).Code);
            Assert.Equal("FranchiseGroupNotExists", Assert.Throws<BusinessRulesException>(() => _franchise.MigrateBranchOfficeToFranchiseGroup(
                new MigrateBranchOfficeDto { BranchOfficeId = office.Id, FranchiseGroupId = Guid.NewGuid() })).Code);
        }

        [Fact]
        public void BranchOffices()
        {
            string tag = StartFixture.NewCode("BO");
            var group = NewGroup(tag);
            var other = NewGroup(tag + "O");
            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag + "1", Name = "One", FranchiseGroupId = group.Id });
            _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag + "2", Name = "Two", FranchiseGroupId = group.Id });

            office.Name = "First";
            _franchise.ModifyBranchOffice(office);
            Assert.Equal("First", _franchise.GetBranchOffice(tag + "1").Name);

            // The filter value is the group id as a string.
            var byGroup = new List<FilterInfo> { new FilterInfo { Spec = "FranchiseGroup", Value = group.Id.ToString() } };
            var sort = new List<SortInfo> { new SortInfo { Field = "Code", Direction = OrderDirection.Descending } };
            // Codes are sorted descending, so office 2 comes before office 1.
            Assert.Equal(new[] { tag + "2", tag + "1" }, _franchise.QueryBranchOffice(0, 10, sort, byGroup).Select(b => b.Code));
            Assert.Equal(2, _franchise.CountBranchOffice(byGroup));

            var moved = _franchise.MigrateBranchOfficeToFranchiseGroup(new MigrateBranchOfficeDto { BranchOfficeId = office.Id, FranchiseGroupId = other.Id });
            Assert.Equal(other.Id, moved.FranchiseGroupId);
            Assert.Equal(other.Id, _franchise.GetBranchOffice(office.Id).FranchiseGroupId);
            // After the move, the old group's office count drops from 2 to 1.
            Assert.Equal(1, _franchise.CountBranchOffice(byGroup));
        }

        [Fact]
        public void BranchOfficeActivationState()
        {
            var group = NewGroup(StartFixture.NewCode("BA"));
            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = group.Code, FranchiseGroupId = group.Id });
            // A new office starts without a DeactivatedDate.
            Assert.Null(office.DeactivatedDate);

            // Activating an office that is already active reports false; each state change
            // succeeds only once and is reported by the return value.
            Assert.False(_franchise.ActivateBranchOffice(office));
            Assert.True(_franchise.DeactivateBranchOffice(office));
            Assert.NotNull(_franchise.GetBranchOffice(office.Id).DeactivatedDate);
            Assert.False(_franchise.DeactivateBranchOffice(office));
            Assert.True(_franchise.ActivateBranchOffice(office));
            Assert.Null(_franchise.GetBranchOffice(office.Id).DeactivatedDate);
            Assert.Equal("BranchOfficeNotExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.DeactivateBranchOffice(new BranchOfficeDto { Id = Guid.NewGuid() })).Code);
        }

        [Fact]
        public void ManualExchange()
        {
            var group = NewGroup(StartFixture.NewCode("ME"));
            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = group.Code, FranchiseGroupId = group.Id });
            var filter = new List<FilterInfo> { new FilterInfo { Spec = "Code", Value = group.Code } };
            // The window ends three days from now, and the same instant is expected back from each
            // of the three readers below.
            DateTimeOffset until = DateTimeOffset.UtcNow.AddDays(3);

            _franchise.AddManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id, ValidToDate = until });
            Assert.Equal(until, _franchise.GetManualExchangeEnabled(office.Id).ValidToDate);
            Assert.Equal(until, _franchise.GetBranchOfficeManualExchangeValidToDate(office.Id));
            Assert.Equal(until, _franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);

            // Deactivation removes the window, so both readers give null and a second deactivation
            // reports false.
            Assert.True(_franchise.DeactivateManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id }));
            Assert.Null(_franchise.GetManualExchangeEnabled(office.Id));
            Assert.Null(_franchise.GetBranchOfficeManualExchangeValidToDate(office.Id));
            Assert.False(_franchise.DeactivateManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id }));
        }

        [Fact]
        public void ManualExchangeShownInQueryOnlyWhileInForce()
        {
            var group = NewGroup(StartFixture.NewCode("MV"));
            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = group.Code, FranchiseGroupId = group.Id });
            var filter = new List<FilterInfo> { new FilterInfo { Spec = "Code", Value = group.Code } };
            DateTimeOffset expired = DateTimeOffset.UtcNow.AddDays(-1);
            DateTimeOffset today = new DateTimeOffset(DateTimeOffset.UtcNow.Date, TimeSpan.Zero);

            _franchise.AddManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id, ValidToDate = expired });
            // An expired window is hidden from the query's ValidToDateManualExchange, yet the
            // direct reader still returns it.
            Assert.Null(_franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);
            Assert.Equal(expired, _franchise.GetBranchOfficeManualExchangeValidToDate(office.Id));

            // Today's midnight is already past, yet the query shows this later entry, so a window
            // ending today still counts as in force.
            _franchise.AddManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id, ValidToDate = today });
            Assert.Equal(today, _franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);
            // A window for an unknown office is refused.
            Assert.Equal("BranchOfficeNotExists", Assert.Throws<BusinessRulesException>(() => _franchise.AddManualExchangeEnabled(
                new ManualExchangeEnabledDto { BranchOfficeId = Guid.NewGuid(), ValidToDate = today })).Code);
        }

        [Fact]
        public void FranchiseStaff()
        {
            string tag = StartFixture.NewCode("FS");
            var group = NewGroup(tag);
            // Creating staff also creates a user account under UserName.
            var staff = _franchise.AddFranchiseStaff(new FranchiseStaffSaveDto
            {
                FranchiseGroupId = group.Id, UidCode = "DNI", UidSerie = tag, FirstName = "Ana", LastName = "Paz", Email = "a@x", UserName = tag + "s", Password = "p"
            });
            Assert.Equal(tag + "s", _users.GetUser(staff.UserId).UserName);

            // The modification sets a new last name, email and user name; the staff keeps its
            // document.
            _franchise.ModifyFranchiseStaff(new FranchiseStaffSaveDto { Id = staff.Id, FirstName = "Ana", LastName = "Sol", Email = "b@x", UserName = tag + "t" });
            Assert.Equal("Sol", _franchise.GetFranchiseStaff(staff.Id).LastName);
            Assert.Equal(staff.Id, _franchise.GetFranchiseStaff("DNI", tag).Id);
            Assert.Equal("b@x", _franchise.GetFranchiseStaffCustomerInfo(staff.Id).Email);
            // No customer is registered under this staff member's document, so IsCustomer is
            // false.
            Assert.False(_franchise.GetFranchiseStaffCustomerInfo(staff.Id).IsCustomer);
            Assert.Equal(tag + "t", _users.GetUser(staff.UserId).UserName);

            Assert.Equal(staff.Id, _franchise.QueryFranchiseStaff(group.Id, 0, 10, null).Single().Id);
            Assert.Equal(1, _franchise.CountFranchiseStaff(group.Id));
            // An unknown group has no staff and gives 0 instead of an error.
            Assert.Equal(0, _franchise.CountFranchiseStaff(Guid.NewGuid()));
        }

        [Fact]
        public void FranchiseStaffOncePerGroup()
        {
            string tag = StartFixture.NewCode("FO");
            var group = NewGroup(tag);
            var other = NewGroup(tag + "O");
            var info = new FranchiseStaffSaveDto { FranchiseGroupId = group.Id, UidCode = "DNI", UidSerie = tag, UserName = tag + "1" };
            var first = _franchise.AddFranchiseStaff(info);
            info.UserName = tag + "2";
            // The same document in the same group is refused, even under another user name.
            Assert.Equal("FranchiseStaffExists", Assert.Throws<BusinessRulesException>(() => _franchise.AddFranchiseStaff(info)).Code);

            // The refused call made no user account: the same user name is still free.
            info.FranchiseGroupId = other.Id;
            // The same document is accepted in another group and gets a new staff id.
            Assert.NotEqual(first.Id, _franchise.AddFranchiseStaff(info).Id);
            Assert.Equal("FranchiseStaffNotExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.ModifyFranchiseStaff(new FranchiseStaffSaveDto { Id = Guid.NewGuid() })).Code);
        }

        /// <summary>
        /// The document serie doubles as user name and last name, and DependOfId is the optional
        /// boss.
        /// </summary>
        private GroupStaffDto NewGroupStaff(string uidSerie, Guid? dependOfId = null)
        {
            return _group.AddGroupStaff(new GroupStaffSaveDto { DependOfId = dependOfId, UidCode = "DNI", UidSerie = uidSerie, FirstName = "Leo", LastName = uidSerie, UserName = uidSerie, Password = "p" });
        }

        [Fact]
        public void GroupStaff()
        {
            string tag = StartFixture.NewCode("GS");
            var boss = NewGroupStaff(tag + "B");
            var employee = NewGroupStaff(tag + "E", boss.Id);
            Assert.Equal(tag + "E", _users.GetUser(employee.UserId).UserName);
            // The filter lists staff who depend on the boss.
            var filter = new FilterInfo { Spec = "DependOfId", Value = boss.Id.ToString() };
            Assert.Equal(employee.Id, _group.QueryGroupStaff(0, 10, null, filter).Single().Id);
            Assert.Equal(1, _group.CountGroupStaff(filter));

            // DependOfId is left out here; the check below finds it null, which is why the boss
            // filter later counts 0.
            _group.ModifyGroupStaff(new GroupStaffSaveDto { Id = employee.Id, FirstName = "Leo", LastName = "Gil", Email = "g@x", UserName = tag + "F" });
            var modified = _group.GetGroupStaff(employee.Id);
            Assert.Equal(new[] { "DNI", "Gil", "g@x" }, new[] { modified.UidCode, modified.LastName, modified.Email });
            Assert.Null(modified.DependOfId);
            Assert.Equal(tag + "F", _users.GetUser(employee.UserId).UserName);
            Assert.Equal("Gil", _group.GetGroupStaffCustomerInfo(employee.Id).LastName);
            // Registers a customer under the employee's document, which turns IsCustomer true.
            CustomerJobsTests.NewCustomer(_start.Resolve<ICustomerApplicationService>(), tag + "E", CustomerJobsTests.NewBranchOffice(_start, tag).Id);
            Assert.True(_group.GetGroupStaffCustomerInfo(employee.Id).IsCustomer);
            Assert.Equal(0, _group.CountGroupStaff(filter));
        }

        [Fact]
        public void GroupStaffOnceAndDependingOnAnExistingMember()
        {
            string tag = StartFixture.NewCode("GO");
            var member = NewGroupStaff(tag);
            Assert.Equal("GroupStaffExists", Assert.Throws<BusinessRulesException>(() => NewGroupStaff(tag)).Code);
            // The boss must exist, and a member may not depend on itself; both cases give
            // GroupStaffNotExists.
            Assert.Equal("GroupStaffNotExists", Assert.Throws<BusinessRulesException>(() => NewGroupStaff(tag + "2", Guid.NewGuid())).Code);
            Assert.Equal("GroupStaffNotExists", Assert.Throws<BusinessRulesException>(() => _group.ModifyGroupStaff(
                new GroupStaffSaveDto { Id = member.Id, DependOfId = member.Id })).Code);
        }

        [Fact]
        public void MasivePointsAsignmentGivesPointsToEmployeesWhoAreCustomers()
        {
            string tag = StartFixture.NewCode("MP");
            var customers = _start.Resolve<ICustomerApplicationService>();
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            CustomerDto employee = CustomerJobsTests.NewCustomer(customers, tag + "E", office);
            CustomerJobsTests.NewCustomer(customers, tag + "C", office);
            // E is both customer and staff, C is only a customer, and N is only staff.
            NewGroupStaff(tag + "E");
            NewGroupStaff(tag + "N");
            int points = customers.GetCustomer(employee.Id).Points;

            var result = _group.MasivePointsAsignment(new MasiveEmployeePointsAsignationDto
            {
                Note = "Bonus",
                Employees = new[] { tag + "E", tag + "N", tag + "C" }.Select(s => new EmployeePointsAsignationDto { UidCode = "DNI", UidSerie = s, Points = 50 }).ToList()
            });
            // Only E is both a customer and group staff, so only E is assigned, and E's points
            // rise by exactly 50.
            Assert.Equal(new[] { true, false, false }, result.Employees.Select(e => e.Asigned));
            Assert.Equal(points + 50, customers.GetCustomer(employee.Id).Points);
        }
    }
}
