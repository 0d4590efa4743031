/*
 * Registers and changes the group's staff members, lists and counts them, and gives points to
 * employees in bulk. Add and modify validate first: Add rejects a duplicate document, and both
 * reject an invalid DependOfId. They then use FranchiseService helpers for the staff, person and
 * user account, and save through the shared IDataContext only at the end. Points assignment calls
 * the customer application service once per qualifying employee and records each outcome on the
 * incoming DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.GroupContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.GroupContext
{
    /// <summary>The group's own staff (employees), who may depend on one another.</summary>
    public class GroupService
    {
        private readonly IDataContext _context;

        public GroupService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>Gives each employee (group staff who is a customer) its points through the customer service; Asigned tells who got them.</summary>
        public MasiveEmployeePointsAsignationDto MasivePointsAsignment(MasiveEmployeePointsAsignationDto masiveEmployeePointsAsignationInfo, ICustomerApplicationService customerSvc)
        {
            foreach (EmployeePointsAsignationDto employee in masiveEmployeePointsAsignationInfo.Employees)
            {
                // The person is looked up by document type and number, and the first match is
                // used.
                Person person = _context.Query<Person>().FirstOrDefault(p => p.UidCode == employee.UidCode && p.UidSerie == employee.UidSerie);
                // Asigned is false when no person has the document, when the person is not group
                // staff, or when the person has no customer. Because && short-circuits,
                // AddGiftPointsToCustomer runs only when all three hold, and its result then
                // becomes Asigned.
                employee.Asigned = person != null && person.Staff != null && person.Staff.GroupStaff != null && person.Customer != null
                    && customerSvc.AddGiftPointsToCustomer(person.Customer.Id, CodeConst.PointsEventType.EmployeePoints.Code, employee.Points, null, masiveEmployeePointsAsignationInfo.Note);
            }
            // The same DTO comes back, now carrying each employee's Asigned flag.
            return masiveEmployeePointsAsignationInfo;
        }

        /// <summary>The person of the document becomes group staff (once), with a new user account.</summary>
        public GroupStaff AddGroupStaff(GroupStaffSaveDto groupStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // This is a duplicate check by document: a person who is already group staff cannot be
            // added a second time.
            if (_context.Query<GroupStaff>().Any(g => g.Staff != null && g.Staff.Person != null
                && g.Staff.Person.UidCode == groupStaffInfo.UidCode && g.Staff.Person.UidSerie == groupStaffInfo.UidSerie))
                throw BusinessRulesCode.GroupStaffExists.NewBusinessException();
            // It runs before anything is created, so a bad DependOfId leaves no staff or account
            // behind.
            CheckDependOf(groupStaffInfo);

            Staff staff = new FranchiseService(_context).GetOrAddStaff(groupStaffInfo.UidCode, groupStaffInfo.UidSerie, groupStaffInfo.FirstName, groupStaffInfo.LastName, groupStaffInfo.Email);
            // The new account's Id links the member to it through UserId.
            UserDto user = FranchiseService.AddUser(userManagementSvc, groupStaffInfo.UserName, groupStaffInfo.Password, groupStaffInfo.Email);
            var groupStaff = new GroupStaff { Staff = staff, DependOfId = groupStaffInfo.DependOfId, UserId = user.Id };
            _context.Add(groupStaff);
            _context.SaveChanges();
            return groupStaff;
        }

        /// <summary>Changes whom the member depends on, the person's names and email and the user account.</summary>
        public GroupStaff ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // An unknown Id throws GroupStaffNotExists before any field changes.
            GroupStaff groupStaff = GetGroupStaff(groupStaffInfo.Id);
            if (groupStaff == null)
                throw BusinessRulesCode.GroupStaffNotExists.NewBusinessException();
            CheckDependOf(groupStaffInfo);

            groupStaff.DependOfId = groupStaffInfo.DependOfId;
            // Only the person's names and email change here; the document pair UidCode and
            // UidSerie stays as it is.
            FranchiseService.ModifyPerson(groupStaff.Staff.Person, groupStaffInfo.FirstName, groupStaffInfo.LastName, groupStaffInfo.Email);
            FranchiseService.ModifyUser(userManagementSvc, groupStaff.UserId, groupStaffInfo.UserName, groupStaffInfo.Password, groupStaffInfo.Email);
            _context.SaveChanges();
            return groupStaff;
        }

        /// <summary>The member depended on exists and is another one.</summary>
        private void CheckDependOf(GroupStaffSaveDto groupStaffInfo)
        {
            // Example: Id A with DependOfId A throws. DependOfId B throws unless member B exists.
            // A null DependOfId passes, and the member then depends on no one. Each failing case
            // raises GroupStaffNotExists.
            if (groupStaffInfo.DependOfId.HasValue && (groupStaffInfo.DependOfId == groupStaffInfo.Id || GetGroupStaff(groupStaffInfo.DependOfId.Value) == null))
                throw BusinessRulesCode.GroupStaffNotExists.NewBusinessException();
        }

        public IEnumerable<GroupStaff> QueryGroupStaff(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            // Filtering and sorting are composed on the IQueryable, and paging comes last.
            IQueryable<GroupStaff> query = _context.Query<GroupStaff>().FilterBy(filterInfo);
            return query.SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public int CountGroupStaff(FilterInfo filterInfo)
        {
            // This uses the same filter as QueryGroupStaff, so the total matches the pages.
            return _context.Query<GroupStaff>().FilterBy(filterInfo).Count();
        }

        public GroupStaff GetGroupStaff(Guid groupStaffId)
        {
            // Returns null when no member has this Id; the callers in this class check for that.
            return _context.Query<GroupStaff>().FirstOrDefault(g => g.Id == groupStaffId);
        }
    }
}
