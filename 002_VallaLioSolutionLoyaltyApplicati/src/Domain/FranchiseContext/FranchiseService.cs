/*
 * Keeps franchise groups, their branch offices and their staff in the shared data context. It
 * creates or updates the user accounts of groups and staff through the user management service
 * passed to each call. Each public change method checks its rules first and throws a business
 * exception from BusinessRulesCode when one fails. It then copies the DTO onto the entity and ends
 * with one SaveChanges, so helpers such as GetOrAddStaff only stage changes. Query methods filter,
 * sort and page in the store, and GroupService reuses the internal person, staff and user helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.StaffContext;
using VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>Franchise groups, their branch offices and their staff.</summary>
    public class FranchiseService
    {
        /// <summary>
        /// Every query and change goes through this one context, and nothing is written until a
        /// public method calls SaveChanges.
        /// </summary>
        private readonly IDataContext _context;

        public FranchiseService(IDataContext context)
        {
            _context = context;
        }

        #region Branch offices

        /// <summary>A branch office code is unique; the office belongs to an existing group.</summary>
        public BranchOffice AddBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            // The id is set before Apply so that the code check there can exclude this office;
            // since the id is new, any existing office with the same code makes the call fail.
            var branchOffice = new BranchOffice { Id = Guid.NewGuid() };
            Apply(branchOffice, branchOfficeInfo);
            _context.Add(branchOffice);
            _context.SaveChanges();
            return branchOffice;
        }

        public BranchOffice ModifyBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            // Apply checks the code only against other offices: modifying office A while keeping
            // its code "N1" passes, but giving office B the code "N1" throws
            // BranchOfficeCodeExists.
            var branchOffice = GetBranchOffice(branchOfficeInfo.Id);
            if (branchOffice == null)
                throw BusinessRulesCode.BranchOfficeNotExists.NewBusinessException();

            Apply(branchOffice, branchOfficeInfo);
            _context.SaveChanges();
            return branchOffice;
        }

        /// <summary>
        /// Shared by add and modify. It rejects a code held by another office and an unknown
        /// FranchiseGroupId before touching the entity, so a failed call leaves the office
        /// unchanged; it does not save.
        /// </summary>
        private void Apply(BranchOffice branchOffice, BranchOfficeDto branchOfficeInfo)
        {
            if (_context.Query<BranchOffice>().Any(b => b.Code == branchOfficeInfo.Code && b.Id != branchOffice.Id))
                throw BusinessRulesCode.BranchOfficeCodeExists.NewBusinessException();
            var franchiseGroup = GetFranchiseGroup(branchOfficeInfo.FranchiseGroupId);
            if (franchiseGroup == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();

            branchOffice.Code = branchOfficeInfo.Code;
            branchOffice.Name = branchOfficeInfo.Name;
            branchOffice.FranchiseGroup = franchiseGroup;
        }

        public IEnumerable<BranchOffice> QueryBranchOffice(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo)
        {
            // Filters first, so the page is taken from the filtered rows, then sorts through
            // Sorted before paging.
            return Sorted(_context.Query<BranchOffice>().FilterBy(filterInfo), sortInfo).Page(pageIndex, pageSize).ToList();
        }

        public int CountBranchOffice(ICollection<FilterInfo> filterInfo)
        {
            return _context.Query<BranchOffice>().FilterBy(filterInfo).Count();
        }

        public BranchOffice GetBranchOffice(Guid branchOfficeId)
        {
            return _context.Query<BranchOffice>().FirstOrDefault(b => b.Id == branchOfficeId);
        }

        /// <summary>The branch office of the code (the point of sale calls it the group code).</summary>
        public BranchOffice GetBranchOffice(string groupCode)
        {
            // Null when no office has the code.
            return _context.Query<BranchOffice>().FirstOrDefault(b => b.Code == groupCode);
        }

        #endregion

        #region Franchise staff

        /// <summary>The person of the document becomes staff of an existing group (once per group), with a new user account.</summary>
        public FranchiseStaff AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // The group is checked before anything is staged, so an unknown group leaves no
            // person, staff or user account behind.
            if (GetFranchiseGroup(franchiseStaffInfo.FranchiseGroupId) == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();
            // Duplicates are judged per group and by document: the same UidCode and UidSerie may
            // be staff in two groups but not twice in one. Rows without a Staff record are skipped
            // by the null check.
            if (_context.Query<FranchiseStaff>().Any(s => s.FranchiseGroupId == franchiseStaffInfo.FranchiseGroupId && s.Staff != null
                && s.Staff.Person.UidCode == franchiseStaffInfo.UidCode && s.Staff.Person.UidSerie == franchiseStaffInfo.UidSerie))
                throw BusinessRulesCode.FranchiseStaffExists.NewBusinessException();

            // When the document is already known, the existing person and Staff record are reused,
            // and the DTO's names and email only fill in a newly created person.
            Staff staff = GetOrAddStaff(franchiseStaffInfo.UidCode, franchiseStaffInfo.UidSerie, franchiseStaffInfo.FirstName, franchiseStaffInfo.LastName, franchiseStaffInfo.Email);
            // The account is created through the service before SaveChanges, and its Id links the
            // staff row to it.
            UserDto user = AddUser(userManagementSvc, franchiseStaffInfo.UserName, franchiseStaffInfo.Password, franchiseStaffInfo.Email);
            // FranchiseGroupId is set directly rather than through the navigation; the group was
            // loaded only to prove it exists.
            var franchiseStaff = new FranchiseStaff { Id = Guid.NewGuid(), Staff = staff, FranchiseGroupId = franchiseStaffInfo.FranchiseGroupId, UserId = user.Id };
            _context.Add(franchiseStaff);
            _context.SaveChanges();
            return franchiseStaff;
        }

        /// <summary>Changes the person's names and email and the user account.</summary>
        public FranchiseStaff ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            FranchiseStaff franchiseStaff = GetFranchiseStaff(franchiseStaffInfo.Id);
            if (franchiseStaff == null)
                throw BusinessRulesCode.FranchiseStaffNotExists.NewBusinessException();

            // Only names and email change; the document, the group and the Staff link stay as they
            // are, and the change shows in every role that shares this person.
            ModifyPerson(franchiseStaff.Staff.Person, franchiseStaffInfo.FirstName, franchiseStaffInfo.LastName, franchiseStaffInfo.Email);
            // The user service is updated before the context saves.
            ModifyUser(userManagementSvc, franchiseStaff.UserId, franchiseStaffInfo.UserName, franchiseStaffInfo.Password, franchiseStaffInfo.Email);
            _context.SaveChanges();
            return franchiseStaff;
        }

        public IEnumerable<FranchiseStaff> QueryFranchiseStaff(Guid franchiseGroupId, int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // The list is restricted to one group before the caller's filter applies. Unlike
            // branch offices and groups, no default sort is added, so sortInfo goes to SortBy
            // unchanged.
            var query = _context.Query<FranchiseStaff>().Where(s => s.FranchiseGroupId == franchiseGroupId).FilterBy(filterInfo);
            return query.SortBy(sortInfo).Page(pageIndex, pageSize).ToList();
        }

        public int CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo)
        {
            return _context.Query<FranchiseStaff>().Where(s => s.FranchiseGroupId == franchiseGroupId).FilterBy(filterInfo).Count();
        }

        public FranchiseStaff GetFranchiseStaff(Guid franchiseStaffId)
        {
            return _context.Query<FranchiseStaff>().FirstOrDefault(s => s.Id == franchiseStaffId);
        }

        /// <summary>The franchise staff member whose person has the document.</summary>
        public FranchiseStaff GetFranchiseStaff(string uidCode, string uidSerie)
        {
            // Searches across all groups with no order, so for a person on the staff of two groups
            // either row may come back.
            return _context.Query<FranchiseStaff>().FirstOrDefault(s => s.Staff != null
                && s.Staff.Person.UidCode == uidCode && s.Staff.Person.UidSerie == uidSerie);
        }

        /// <summary>The staff of the person with the document; the person and the staff are added when missing.</summary>
        internal Staff GetOrAddStaff(string uidCode, string uidSerie, string firstName, string lastName, string email)
        {
            // Uses a PersonService on the same context, so a person added here is saved by the
            // caller's SaveChanges together with the rest.
            Person person = new PersonService(_context).GetPerson(uidCode, uidSerie);
            if (person == null)
            {
                // A new person takes the given names and email; an existing person keeps its own,
                // because nothing is copied onto it.
                person = new Person { Id = Guid.NewGuid(), UidCode = uidCode, UidSerie = uidSerie, FirstName = firstName, LastName = lastName, Email = email };
                _context.Add(person);
            }
            // The Staff record takes the person's Id, so a person has a single Staff, and a person
            // who is already staff elsewhere gets the same record back. Nothing is saved here.
            if (person.Staff == null)
                person.Staff = new Staff { Id = person.Id, Person = person };
            return person.Staff;
        }

        /// <summary>
        /// Leaves the document fields untouched, so a staff member's identity cannot change through
        /// this path.
        /// </summary>
        internal static void ModifyPerson(Person person, string firstName, string lastName, string email)
        {
            person.FirstName = firstName;
            person.LastName = lastName;
            person.Email = email;
        }

        internal static UserDto AddUser(IUserManagementApplicationService userManagementSvc, string userName, string password, string email)
        {
            // New accounts are created active, and the returned DTO carries the Id the service
            // assigned, which callers store as UserId.
            return userManagementSvc.AddUser(new UserDto { UserName = userName, Password = password, Email = email, IsActive = true });
        }

        /// <summary>A null password keeps the current one.</summary>
        internal static void ModifyUser(IUserManagementApplicationService userManagementSvc, Guid userId, string userName, string password, string email)
        {
            // Reads the current account first, so fields not set here keep their values when the
            // whole DTO is sent back.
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
            // The code is compared against every group before the account is created, so a
            // duplicate code creates no account.
            if (_context.Query<FranchiseGroup>().Any(f => f.Code == franchiseInfo.Code))
                throw BusinessRulesCode.FranchiseGroupCodeExists.NewBusinessException();

            // The account comes first because the new group row stores its Id in UserId.
            UserDto user = AddUser(userManagementSvc, franchiseInfo.UserName, franchiseInfo.Password, franchiseInfo.Email);
            // CreateDate is set only here, in UTC, and Apply never touches it, so modifying a
            // group keeps its creation date.
            var franchiseGroup = new FranchiseGroup { Id = Guid.NewGuid(), UserId = user.Id, CreateDate = DateTimeOffset.UtcNow };
            Apply(franchiseGroup, franchiseInfo);
            _context.Add(franchiseGroup);
            _context.SaveChanges();
            return franchiseGroup;
        }

        public FranchiseGroup ModifyFranchiseGroup(FranchiseGroupSaveDto franchiseInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Existence is checked before the code rule, so an unknown Id reports
            // FranchiseGroupNotExists even when its code is also taken.
            FranchiseGroup franchiseGroup = GetFranchiseGroup(franchiseInfo.Id);
            if (franchiseGroup == null)
                throw BusinessRulesCode.FranchiseGroupNotExists.NewBusinessException();
            // The group's own row is excluded, so saving a group with its current code passes.
            if (_context.Query<FranchiseGroup>().Any(f => f.Code == franchiseInfo.Code && f.Id != franchiseInfo.Id))
                throw BusinessRulesCode.FranchiseGroupCodeExists.NewBusinessException();

            // If ModifyUser throws after Apply, SaveChanges is not reached in this call.
            Apply(franchiseGroup, franchiseInfo);
            ModifyUser(userManagementSvc, franchiseGroup.UserId, franchiseInfo.UserName, franchiseInfo.Password, franchiseInfo.Email);
            _context.SaveChanges();
            return franchiseGroup;
        }

        /// <summary>
        /// Copies code, name and document only. The code rule lives in the callers, and Id, UserId
        /// and CreateDate are never changed here.
        /// </summary>
        private static void Apply(FranchiseGroup franchiseGroup, FranchiseGroupSaveDto franchiseInfo)
        {
            franchiseGroup.Code = franchiseInfo.Code;
            franchiseGroup.Name = franchiseInfo.Name;
            franchiseGroup.UidCode = franchiseInfo.UidCode;
            franchiseGroup.UidSerie = franchiseInfo.UidSerie;
        }

        public IEnumerable<FranchiseGroup> QueryFranchiseGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Same default sort and paging as for branch offices, but this method takes a single
            // FilterInfo.
            return Sorted(_context.Query<FranchiseGroup>().FilterBy(filterInfo), sortInfo).Page(pageIndex, pageSize).ToList();
        }

        public int CountFranchiseGroup(FilterInfo filterInfo)
        {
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
        private static IQueryable<T> Sorted<T>(IQueryable<T> query, ICollection<SortInfo> sortInfo)
        {
            // For example, a null or empty sortInfo becomes one SortInfo with Field "Code", while
            // a non-empty list is used as given, with no Code tie-breaker added.
            return query.SortBy(sortInfo != null && sortInfo.Any() ? sortInfo : new List<SortInfo> { new SortInfo { Field = "Code" } });
        }
    }
}
