/*
 * Manages group staff members, each linked to a Staff record and a user account and optionally
 * placed under another member it depends on, and lists the marketing divisions. It reuses
 * FranchiseService's helpers on the same data context, so a person already on a franchise's staff
 * keeps one Person and Staff record. Each change method checks its rules, stages the entity and
 * account changes, then calls SaveChanges once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Service.GroupContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.GroupContext
{
    /// <summary>The staff of the group (in a tree of dependents) and its marketing divisions.</summary>
    public class GroupService
    {
        private readonly IDataContext _context;

        public GroupService(IDataContext context)
        {
            _context = context;
        }

        public IEnumerable<GroupMarketingDivision> GetGroupMarketingDivisions()
        {
            // Returns every division ordered by Name and read into a list.
            return _context.Query<GroupMarketingDivision>().OrderBy(d => d.Name).ToList();
        }

        /// <summary>The person of the document becomes group staff (once), under an existing staff member when DependOfId names one, with a new user account.</summary>
        public GroupStaff AddGroupStaff(GroupStaffSaveDto groupStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            // Unlike franchise staff, the check covers the whole group, so a document can be group
            // staff only once.
            if (_context.Query<GroupStaff>().Any(s => s.Staff != null
                && s.Staff.Person.UidCode == groupStaffInfo.UidCode && s.Staff.Person.UidSerie == groupStaffInfo.UidSerie))
                throw BusinessRulesCode.GroupStaffExists.NewBusinessException();

            var franchiseService = new FranchiseService(_context);
            // The initializer runs in written order: the staff is staged, then an unknown
            // DependOfId throws before AddUser runs, so a bad parent creates no user account.
            var groupStaff = new GroupStaff
            {
                Id = Guid.NewGuid(),
                Staff = franchiseService.GetOrAddStaff(groupStaffInfo.UidCode, groupStaffInfo.UidSerie, groupStaffInfo.FirstName, groupStaffInfo.LastName, groupStaffInfo.Email),
                DependOf = GetDependOf(groupStaffInfo.DependOfId),
                UserId = FranchiseService.AddUser(userManagementSvc, groupStaffInfo.UserName, groupStaffInfo.Password, groupStaffInfo.Email).Id
            };
            _context.Add(groupStaff);
            _context.SaveChanges();
            return groupStaff;
        }

        /// <summary>Changes the person's names and email, whom the staff member depends on, and the user account.</summary>
        public GroupStaff ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo, IUserManagementApplicationService userManagementSvc)
        {
            GroupStaff groupStaff = GetGroupStaff(groupStaffInfo.Id);
            if (groupStaff == null)
                throw BusinessRulesCode.GroupStaffNotExists.NewBusinessException();

            FranchiseService.ModifyPerson(groupStaff.Staff.Person, groupStaffInfo.FirstName, groupStaffInfo.LastName, groupStaffInfo.Email);
            // GetDependOf runs before either assignment, so an unknown id throws with this row
            // unchanged. A null DependOfId makes the member a root, and setting both the
            // navigation and the id keeps them in agreement.
            groupStaff.DependOf = GetDependOf(groupStaffInfo.DependOfId);
            groupStaff.DependOfId = groupStaffInfo.DependOfId;
            FranchiseService.ModifyUser(userManagementSvc, groupStaff.UserId, groupStaffInfo.UserName, groupStaffInfo.Password, groupStaffInfo.Email);
            _context.SaveChanges();
            return groupStaff;
        }

        private GroupStaff GetDependOf(Guid? dependOfId)
        {
            // No id means no parent and is allowed; an id that names no staff member is refused.
            if (!dependOfId.HasValue)
                return null;
            GroupStaff dependOf = GetGroupStaff(dependOfId.Value);
            if (dependOf == null)
                throw BusinessRulesCode.GroupStaffNotExists.NewBusinessException();
            return dependOf;
        }

        public IEnumerable<GroupStaff> QueryGroupStaff(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = _context.Query<GroupStaff>().FilterBy(filterInfo);
            // No default sort is added here, so sortInfo goes to SortBy as given.
            return query.SortBy(sortInfo).Page(pageIndex, pageSize).ToList();
        }

        public int CountGroupStaff(FilterInfo filterInfo)
        {
            return _context.Query<GroupStaff>().FilterBy(filterInfo).Count();
        }

        public GroupStaff GetGroupStaff(Guid groupStaffId)
        {
            return _context.Query<GroupStaff>().FirstOrDefault(s => s.Id == groupStaffId);
        }
    }
}
