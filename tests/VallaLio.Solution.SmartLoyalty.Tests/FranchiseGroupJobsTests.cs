using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    [Collection("Start")]
    public class FranchiseGroupJobsTests
    {
        private readonly IFranchiseApplicationService _franchise;
        private readonly IUserManagementApplicationService _users;

        public FranchiseGroupJobsTests(StartFixture start)
        {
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
            Assert.Equal(tag, _users.GetUser(group.UserId).UserName);

            _franchise.ModifyFranchiseGroup(new FranchiseGroupSaveDto { Id = group.Id, Code = tag + "M", Name = "Renamed", UserName = tag + "u", Email = "m@x" });
            Assert.Equal("Renamed", _franchise.GetFranchiseGroup(group.Id).Name);
            Assert.Equal(group.Id, _franchise.GetFranchiseGroup(tag + "M").Id);
            var user = _users.GetUser(group.UserId);
            Assert.Equal(new[] { tag + "u", "m@x", "p" }, new[] { user.UserName, user.Email, user.Password });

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
            Assert.Equal("FranchiseGroupCodeExists", Assert.Throws<BusinessRulesException>(() => _franchise.ModifyFranchiseGroup(
                new FranchiseGroupSaveDto { Id = other.Id, Code = tag, UserName = tag + "O" })).Code);

            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag, FranchiseGroupId = group.Id });
            Assert.Equal("BranchOfficeCodeExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.AddBranchOffice(new BranchOfficeDto { Code = tag, FranchiseGroupId = group.Id })).Code);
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

            var byGroup = new List<FilterInfo> { new FilterInfo { Spec = "FranchiseGroup", Value = group.Id.ToString() } };
            var sort = new List<SortInfo> { new SortInfo { Field = "Code", Direction = OrderDirection.Descending } };
            Assert.Equal(new[] { tag + "2", tag + "1" }, _franchise.QueryBranchOffice(0, 10, sort, byGroup).Select(b => b.Code));
            Assert.Equal(2, _franchise.CountBranchOffice(byGroup));

            var moved = _franchise.MigrateBranchOfficeToFranchiseGroup(new MigrateBranchOfficeDto { BranchOfficeId = office.Id, FranchiseGroupId = other.Id });
            Assert.Equal(other.Id, moved.FranchiseGroupId);
            Assert.Equal(other.Id, _franchise.GetBranchOffice(office.Id).FranchiseGroupId);
            Assert.Equal(1, _franchise.CountBranchOffice(byGroup));
        }

        [Fact]
        public void BranchOfficeActivationState()
        {
            var group = NewGroup(StartFixture.NewCode("BA"));
            var office = _franchise.AddBranchOffice(new BranchOfficeDto { Code = group.Code, FranchiseGroupId = group.Id });
            Assert.Null(office.DeactivatedDate);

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
            DateTimeOffset until = DateTimeOffset.UtcNow.AddDays(3);

            _franchise.AddManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id, ValidToDate = until });
            Assert.Equal(until, _franchise.GetManualExchangeEnabled(office.Id).ValidToDate);
            Assert.Equal(until, _franchise.GetBranchOfficeManualExchangeValidToDate(office.Id));
            Assert.Equal(until, _franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);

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
            Assert.Null(_franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);
            Assert.Equal(expired, _franchise.GetBranchOfficeManualExchangeValidToDate(office.Id));

            _franchise.AddManualExchangeEnabled(new ManualExchangeEnabledDto { BranchOfficeId = office.Id, ValidToDate = today });
            Assert.Equal(today, _franchise.QueryBranchOffice(0, 10, null, filter).Single().ValidToDateManualExchange);
            Assert.Equal("BranchOfficeNotExists", Assert.Throws<BusinessRulesException>(() => _franchise.AddManualExchangeEnabled(
                new ManualExchangeEnabledDto { BranchOfficeId = Guid.NewGuid(), ValidToDate = today })).Code);
        }

        [Fact]
        public void FranchiseStaff()
        {
            string tag = StartFixture.NewCode("FS");
            var group = NewGroup(tag);
            var staff = _franchise.AddFranchiseStaff(new FranchiseStaffSaveDto
            {
                FranchiseGroupId = group.Id, UidCode = "DNI", UidSerie = tag, FirstName = "Ana", LastName = "Paz", Email = "a@x", UserName = tag + "s", Password = "p"
            });
            Assert.Equal(tag + "s", _users.GetUser(staff.UserId).UserName);

            _franchise.ModifyFranchiseStaff(new FranchiseStaffSaveDto { Id = staff.Id, FirstName = "Ana", LastName = "Sol", Email = "b@x", UserName = tag + "t" });
            Assert.Equal("Sol", _franchise.GetFranchiseStaff(staff.Id).LastName);
            Assert.Equal(staff.Id, _franchise.GetFranchiseStaff("DNI", tag).Id);
            Assert.Equal("b@x", _franchise.GetFranchiseStaffCustomerInfo(staff.Id).Email);
            Assert.Equal(tag + "t", _users.GetUser(staff.UserId).UserName);

            Assert.Equal(staff.Id, _franchise.QueryFranchiseStaff(group.Id, 0, 10, null).Single().Id);
            Assert.Equal(1, _franchise.CountFranchiseStaff(group.Id));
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
            Assert.Equal("FranchiseStaffExists", Assert.Throws<BusinessRulesException>(() => _franchise.AddFranchiseStaff(info)).Code);

            // The refused call made no user account: the same user name is still free.
            info.FranchiseGroupId = other.Id;
            Assert.NotEqual(first.Id, _franchise.AddFranchiseStaff(info).Id);
            Assert.Equal("FranchiseStaffNotExists", Assert.Throws<BusinessRulesException>(
                () => _franchise.ModifyFranchiseStaff(new FranchiseStaffSaveDto { Id = Guid.NewGuid() })).Code);
        }
    }
}
