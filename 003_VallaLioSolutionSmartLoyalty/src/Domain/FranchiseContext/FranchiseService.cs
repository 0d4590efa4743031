/*
 * Manages franchise groups, their branch offices, each group's staff, and the periods in which an
 * office may do manual exchanges, all through one IDataContext. Each changing method first checks
 * its business rules, throwing a business exception from BusinessRulesCode. It then edits the
 * entities and calls SaveChanges once at the end. Groups and staff also own user accounts, which
 * are created or updated through the IUserManagementApplicationService the caller passes in.
 * Listing methods pair a Query with a Count over the same filter. Branch offices and groups fall
 * back to sorting by Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>Franchise groups, their branch offices, their staff and the manual-exchange permissions of the offices.</summary>
    public class FranchiseService
    {
        /// <summary>
        /// The default sort field that Sorted uses when the caller sends none.
        /// </summary>
        public static class SortKeys
        {
            public const string Code = "Code";
        }

        /// <summary>
        /// A Spec handled by FilterBranchOffice itself; every other Spec goes to the generic
        /// FilterBy.
        /// </summary>
        public static class SpecificationKeys
        {
            /// <summary>Branch offices of one franchise group (Value: the group's Guid).</summary>
            public const string FranchiseGroup = "FranchiseGroup";
        }

        private readonly IDataContext _context;

        public FranchiseService(IDataContext context)
        {
            _context = context;
        }

        #region Branch offices

        /// <summary>A branch office code is unique; the office belongs to an existing group and starts active.</summary>
        public BranchOffice AddBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            // Code uniqueness is checked over every office, deactivated ones included, and before
            // the group check, so a duplicate code is reported when both rules fail.
            if (_context.Query<BranchOffice>().Any(b => b.Code == branchOfficeInfo.Code))
                throw BusinessRulesCode.BranchOfficeCodeExists.NewBusinessException();
            if (GetFranchiseGroup(branchOfficeInfo.FranchiseGroupId) == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();

            // The new office gets a fresh Guid from BranchOffice's initializer and is active from
            // now, with no DeactivatedDate.
            var branchOffice = new BranchOffice
            {
                Code = branchOfficeInfo.Code,
                Name = branchOfficeInfo.Name,
                FranchiseGroupId = branchOfficeInfo.FranchiseGroupId,
                ActivatedDate = DateTimeOffset.UtcNow
            };
            // The address is built before Add, so the office and its address are added together.
            SetAddress(branchOffice, branchOfficeInfo.LocationId);
            _context.Add(branchOffice);
            _context.SaveChanges();
            return branchOffice;
        }

        /// <summary>Changes the code, name and city; MigrateBranchOfficeToFranchiseGroup changes the group.</summary>
        public BranchOffice ModifyBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            // The office is loaded first, so an unknown Id throws BranchOfficeNotExists before the
            // code check.
            BranchOffice branchOffice = GetExistingBranchOffice(branchOfficeInfo.Id);
            // The office itself is excluded, so saving with its own unchanged code passes; any
            // other office with that code throws.
            if (_context.Query<BranchOffice>().Any(b => b.Code == branchOfficeInfo.Code && b.Id != branchOfficeInfo.Id))
                throw BusinessRulesCode.BranchOfficeCodeExists.NewBusinessException();

            branchOffice.Code = branchOfficeInfo.Code;
            branchOffice.Name = branchOfficeInfo.Name;
            SetAddress(branchOffice, branchOfficeInfo.LocationId);
            _context.SaveChanges();
            return branchOffice;
        }

        /// <summary>The office's address is in the city given (none when null).</summary>
        private static void SetAddress(BranchOffice branchOffice, int? locationId)
        {
            // Three cases: no city drops the address, a first city creates one, and a later city
            // edits the existing address in place rather than replacing it.
            if (locationId == null) branchOffice.Address = null;
            else if (branchOffice.Address == null) branchOffice.Address = new Address { LocationId = locationId.Value };
            else branchOffice.Address.LocationId = locationId.Value;
        }

        /// <summary>False when the office is already deactivated.</summary>
        public bool DeactivateBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            BranchOffice branchOffice = GetExistingBranchOffice(branchOfficeInfo.Id);
            if (branchOffice.DeactivatedDate.HasValue)
                return false;
            // UTC, like every timestamp this service writes.
            branchOffice.DeactivatedDate = DateTimeOffset.UtcNow;
            _context.SaveChanges();
            return true;
        }

        /// <summary>False when the office is already active.</summary>
        public bool ActivateBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            BranchOffice branchOffice = GetExistingBranchOffice(branchOfficeInfo.Id);
            if (!branchOffice.DeactivatedDate.HasValue)
                return false;
            branchOffice.DeactivatedDate = null;
            // Reactivation restarts ActivatedDate, so it shows the start of the current active
            // period, not the first one.
            branchOffice.ActivatedDate = DateTimeOffset.UtcNow;
            _context.SaveChanges();
            return true;
        }

        /// <summary>The office whose id and code, and whose group's id and code, are the given ones.</summary>
        public BranchOffice ValidateBranchOffice(Guid branchOfficeId, string branchOfficeCode, Guid franchiseGroupId, string franchiseGroupCode)
        {
            // All four values must match one office. A right id with a wrong code, or an office of
            // another group, gives BranchOfficeNotValid. Deactivated offices still pass, because
            // DeactivatedDate is not tested.
            BranchOffice branchOffice = _context.Query<BranchOffice>().FirstOrDefault(b => b.Id == branchOfficeId && b.Code == branchOfficeCode
                && b.FranchiseGroupId == franchiseGroupId && b.FranchiseGroup != null && b.FranchiseGroup.Code == franchiseGroupCode);
            if (branchOffice == null)
                throw BusinessRulesCode.BranchOfficeNotValid.NewBusinessException();
            return branchOffice;
        }

        public BranchOffice MigrateBranchOfficeToFranchiseGroup(MigrateBranchOfficeDto branchOfficeInfo)
        {
            BranchOffice branchOffice = GetExistingBranchOffice(branchOfficeInfo.BranchOfficeId);
            // The office must exist before the target group is checked; moving an office to its
            // current group is allowed and just saves.
            if (GetFranchiseGroup(branchOfficeInfo.FranchiseGroupId) == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();

            // Only the key changes; staff, phones and manual-exchange enablements are not touched.
            branchOffice.FranchiseGroupId = branchOfficeInfo.FranchiseGroupId;
            _context.SaveChanges();
            return branchOffice;
        }

        public IEnumerable<BranchOffice> QueryBranchOffice(int pageIndex, int pageSize, ICollection<SortInfo> sorts, ICollection<FilterInfo> filters)
        {
            // Filtering runs before sorting and paging, and Sorted falls back to Code so the pages
            // always have an order.
            return Sorted(FilterBranchOffice(filters), sorts).Page(pageIndex, pageSize);
        }

        public int CountBranchOffice(ICollection<FilterInfo> filters)
        {
            // Uses the same FilterBranchOffice as QueryBranchOffice, so the count matches the
            // listed offices.
            return FilterBranchOffice(filters).Count();
        }

        private IQueryable<BranchOffice> FilterBranchOffice(ICollection<FilterInfo> filters)
        {
            IQueryable<BranchOffice> query = _context.Query<BranchOffice>();
            // Filters combine with AND: each one narrows the query left by the previous ones. A
            // null list means no filtering.
            foreach (FilterInfo filter in filters ?? new List<FilterInfo>())
            {
                if (filter != null && filter.Spec == SpecificationKeys.FranchiseGroup)
                {
                    // Value must be a Guid string; Guid.Parse throws FormatException otherwise,
                    // and ArgumentNullException for null.
                    Guid franchiseGroupId = Guid.Parse(filter.Value);
                    query = query.Where(b => b.FranchiseGroupId == franchiseGroupId);
                }
                else
                {
                    // Null entries also reach this branch and are passed to FilterBy as they are.
                    query = query.FilterBy(filter);
                }
            }
            return query;
        }

        public BranchOffice GetBranchOffice(Guid branchOfficeId)
        {
            return _context.Query<BranchOffice>().FirstOrDefault(b => b.Id == branchOfficeId);
        }

        public BranchOffice GetBranchOffice(string code)
        {
            return _context.Query<BranchOffice>().FirstOrDefault(b => b.Code == code);
        }

        private BranchOffice GetExistingBranchOffice(Guid branchOfficeId)
        {
            // Shared guard for the changing methods: a null result becomes BranchOfficeNotExists.
            BranchOffice branchOffice = GetBranchOffice(branchOfficeId);
            if (branchOffice == null)
                throw BusinessRulesCode.BranchOfficeNotExists.NewBusinessException();
            return branchOffice;
        }

        #endregion

        #region Manual exchange

        /// <summary>Enables manual exchange for the office until ValidToDate; the enablement in force until now is deactivated.</summary>
        public ManualExchangeEnabled AddManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo)
        {
            // Called only for its exception; the loaded office is not used.
            GetExistingBranchOffice(manualExchangeEnabledInfo.BranchOfficeId);
            // One timestamp serves as both the old enablement's end and the new one's CreateDate,
            // so the two periods meet without a gap.
            DateTimeOffset now = DateTimeOffset.UtcNow;
            ManualExchangeEnabled current = GetManualExchangeEnabled(manualExchangeEnabledInfo.BranchOfficeId);
            // The previous enablement is closed even if its ValidToDate is later than the new
            // one's. One SaveChanges writes both the closing and the new row.
            if (current != null)
                current.DeactivatedDate = now;

            var manualExchangeEnabled = new ManualExchangeEnabled
            {
                BranchOfficeId = manualExchangeEnabledInfo.BranchOfficeId,
                ValidToDate = manualExchangeEnabledInfo.ValidToDate,
                CreateDate = now
            };
            _context.Add(manualExchangeEnabled);
            _context.SaveChanges();
            return manualExchangeEnabled;
        }

        /// <summary>False when the office has no enablement in force.</summary>
        public bool DeactivateManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo)
        {
            // There is no office existence check here: an unknown office simply has no enablement
            // and gives false.
            ManualExchangeEnabled current = GetManualExchangeEnabled(manualExchangeEnabledInfo.BranchOfficeId);
            if (current == null)
                return false;
            current.DeactivatedDate = DateTimeOffset.UtcNow;
            _context.SaveChanges();
            return true;
        }

        /// <summary>The office's enablement that is not deactivated, or null.</summary>
        public ManualExchangeEnabled GetManualExchangeEnabled(Guid branchOfficeId)
        {
            // Only DeactivatedDate decides what is in force; ValidToDate is not compared. If
            // several rows are open, the one with the highest Id wins.
            return _context.Query<ManualExchangeEnabled>().Where(m => m.BranchOfficeId == branchOfficeId && m.DeactivatedDate == null)
                           .OrderByDescending(m => m.Id).FirstOrDefault();
        }

        public DateTimeOffset? GetBranchOfficeManualExchangeValidToDate(Guid branchOfficeId)
        {
            ManualExchangeEnabled current = GetManualExchangeEnabled(branchOfficeId);
            // Null when nothing is in force; otherwise the ValidToDate of that enablement, even
            // one already past.
            return current == null ? (DateTimeOffset?)null : current.ValidToDate;
        }

        #endregion

        #region Franchise staff

        /// <summary>The person of the document becomes staff of the group (once per group), with a new user account.</summary>
        public FranchiseStaff AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // The checks run in order: the group must exist, then the document must not yet be
            // staff of this group. Only after both are the person, staff and user created.
            if (GetFranchiseGroup(franchiseStaffInfo.FranchiseGroupId) == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();
            // The match is by UidCode and UidSerie within this group only, so the same person may
            // be staff of several groups.
            if (_context.Query<FranchiseStaff>().Any(s => s.FranchiseGroupId == franchiseStaffInfo.FranchiseGroupId && s.Staff != null && s.Staff.Person != null
                && s.Staff.Person.UidCode == franchiseStaffInfo.UidCode && s.Staff.Person.UidSerie == franchiseStaffInfo.UidSerie))
                throw BusinessRulesCode.FranchiseStaffExists.NewBusinessException();

            // An existing person and staff record are reused if present, so no duplicate person is
            // made for the same UidCode and UidSerie.
            Staff staff = GetOrAddStaff(franchiseStaffInfo.UidCode, franchiseStaffInfo.UidSerie, franchiseStaffInfo.FirstName, franchiseStaffInfo.LastName, franchiseStaffInfo.Email);
            // The user account is created through the passed service before SaveChanges; its Id
            // links the staff row.
            UserDto user = AddUser(userManagementSvc, franchiseStaffInfo.UserName, franchiseStaffInfo.Password, franchiseStaffInfo.Email);
            // Staff is set by navigation, so a new Staff and Person from GetOrAddStaff are saved
            // with this row.
            var franchiseStaff = new FranchiseStaff { Staff = staff, FranchiseGroupId = franchiseStaffInfo.FranchiseGroupId, UserId = user.Id };
            _context.Add(franchiseStaff);
            _context.SaveChanges();
            return franchiseStaff;
        }

        /// <summary>Changes the person's names and email and the user account.</summary>
        public FranchiseStaff ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Loaded by Id; a missing one throws FranchiseStaffNotExists before any change.
            FranchiseStaff franchiseStaff = GetFranchiseStaff(franchiseStaffInfo.Id);
            if (franchiseStaff == null)
                throw BusinessRulesCode.FranchiseStaffNotExists.NewBusinessException();

            // Only names and email change here, not UidCode or UidSerie. The edit reaches the
            // shared Person, so every group's staff row for that person sees it.
            ModifyPerson(franchiseStaff.Staff.Person, franchiseStaffInfo.FirstName, franchiseStaffInfo.LastName, franchiseStaffInfo.Email);
            // The user account is updated through the service before SaveChanges writes the
            // person.
            ModifyUser(userManagementSvc, franchiseStaff.UserId, franchiseStaffInfo.UserName, franchiseStaffInfo.Password, franchiseStaffInfo.Email);
            _context.SaveChanges();
            return franchiseStaff;
        }

        public IEnumerable<FranchiseStaff> QueryFranchiseStaff(Guid franchiseGroupId, int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Restricted to the group before the caller's filter, so a filter cannot reach another
            // group's staff.
            IQueryable<FranchiseStaff> query = _context.Query<FranchiseStaff>().Where(s => s.FranchiseGroupId == franchiseGroupId).FilterBy(filterInfo);
            return query.SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public int CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo)
        {
            // Same group restriction and filter as QueryFranchiseStaff.
            return _context.Query<FranchiseStaff>().Where(s => s.FranchiseGroupId == franchiseGroupId).FilterBy(filterInfo).Count();
        }

        public FranchiseStaff GetFranchiseStaff(Guid franchiseStaffId)
        {
            return _context.Query<FranchiseStaff>().FirstOrDefault(s => s.Id == franchiseStaffId);
        }

        /// <summary>The franchise staff member whose person has the document.</summary>
        public FranchiseStaff GetFranchiseStaff(string uidCode, string uidSerie)
        {
            // Not limited to a group: when the person is staff in several groups, the first match
            // is returned.
            return _context.Query<FranchiseStaff>().FirstOrDefault(s => s.Staff != null && s.Staff.Person != null
                && s.Staff.Person.UidCode == uidCode && s.Staff.Person.UidSerie == uidSerie);
        }

        /// <summary>The staff of the person with the document; the person and the staff are added when missing.</summary>
        internal Staff GetOrAddStaff(string uidCode, string uidSerie, string firstName, string lastName, string email)
        {
            // An existing person keeps its stored names and email; the given ones are used only
            // for a new person.
            Person person = _context.Query<Person>().FirstOrDefault(p => p.UidCode == uidCode && p.UidSerie == uidSerie);
            if (person == null)
            {
                person = new Person { UidCode = uidCode, UidSerie = uidSerie, FirstName = firstName, LastName = lastName, Email = email };
                _context.Add(person);
            }
            // A person has a single Staff, created on first need and shared by all of its group
            // memberships.
            if (person.Staff == null)
                person.Staff = new Staff();
            // Nothing is saved here; the caller's SaveChanges writes the new person and staff.
            return person.Staff;
        }

        internal static void ModifyPerson(Person person, string firstName, string lastName, string email)
        {
            person.FirstName = firstName;
            person.LastName = lastName;
            person.Email = email;
        }

        internal static UserDto AddUser(IUserManagementApplicationService userManagementSvc, string userName, string password, string email)
        {
            // New accounts start active; the DTO the service returns supplies the Id stored as
            // UserId.
            return userManagementSvc.AddUser(new UserDto { UserName = userName, Password = password, Email = email, IsActive = true });
        }

        /// <summary>A null password keeps the current one.</summary>
        internal static void ModifyUser(IUserManagementApplicationService userManagementSvc, Guid userId, string userName, string password, string email)
        {
            // Reads the current account, changes only name, email and possibly password, and
            // passes the edited DTO back to the service.
            UserDto user = userManagementSvc.GetUser(userId);
            user.UserName = userName;
            user.Email = email;
            if (password != null)
                user.Password = password;
            userManagementSvc.ModifyUser(user);
        }

        #endregion

        #region Franchise groups

        /// <summary>A franchise group code is unique; the group gets a new user account.</summary>
        public FranchiseGroup AddFranchiseGroup(FranchiseGroupSaveDto franchiseInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Group codes are checked before the user account is created.
            if (_context.Query<FranchiseGroup>().Any(f => f.Code == franchiseInfo.Code))
                throw BusinessRulesCode.FranchiseGroupCodeExists.NewBusinessException();

            UserDto user = AddUser(userManagementSvc, franchiseInfo.UserName, franchiseInfo.Password, franchiseInfo.Email);
            var franchiseGroup = new FranchiseGroup { Code = franchiseInfo.Code, Name = franchiseInfo.Name, UserId = user.Id };
            _context.Add(franchiseGroup);
            _context.SaveChanges();
            return franchiseGroup;
        }

        public FranchiseGroup ModifyFranchiseGroup(FranchiseGroupSaveDto franchiseInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Existence is checked first, then code uniqueness excluding the group itself, as for
            // branch offices.
            FranchiseGroup franchiseGroup = GetFranchiseGroup(franchiseInfo.Id);
            if (franchiseGroup == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();
            if (_context.Query<FranchiseGroup>().Any(f => f.Code == franchiseInfo.Code && f.Id != franchiseInfo.Id))
                throw BusinessRulesCode.FranchiseGroupCodeExists.NewBusinessException();

            franchiseGroup.Code = franchiseInfo.Code;
            franchiseGroup.Name = franchiseInfo.Name;
            // Shares ModifyUser with staff edits, so a null Password keeps the group account's
            // password.
            ModifyUser(userManagementSvc, franchiseGroup.UserId, franchiseInfo.UserName, franchiseInfo.Password, franchiseInfo.Email);
            _context.SaveChanges();
            return franchiseGroup;
        }

        public IEnumerable<FranchiseGroup> QueryFranchiseGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Filter, then sort with the Code default, then page.
            return Sorted(_context.Query<FranchiseGroup>().FilterBy(filterInfo), sortInfo).Page(pageIndex, pageSize);
        }

        public int CountFranchiseGroup(FilterInfo filterInfo)
        {
            // Same filter as QueryFranchiseGroup, so the count matches the pages.
            return _context.Query<FranchiseGroup>().FilterBy(filterInfo).Count();
        }

        public FranchiseGroup GetFranchiseGroup(Guid franchiseGroupId)
        {
            return _context.Query<FranchiseGroup>().FirstOrDefault(f => f.Id == franchiseGroupId);
        }

        public FranchiseGroup GetFranchiseGroup(string code)
        {
            return _context.Query<FranchiseGroup>().FirstOrDefault(f => f.Code == code);
        }

        #endregion

        /// <summary>Sorted as asked, else by code (a page needs an order).</summary>
        private static IQueryable<T> Sorted<T>(IQueryable<T> query, ICollection<SortInfo> sorts)
        {
            // Example: null or empty sorts become a single SortInfo on Code; a non-empty list is
            // used as given, without Code added.
            return query.SortBy(sorts != null && sorts.Any() ? sorts : new List<SortInfo> { new SortInfo { Field = SortKeys.Code } });
        }
    }
}
