/*
 * Declares the group service contract: the group's marketing divisions, and its staff written
 * through GroupStaffSaveDto and read back as GroupStaffDto, with lookup by id, a paged query and a
 * count taking the same optional FilterInfo.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.GroupContext
{
    public interface IGroupApplicationService
    {
        ICollection<GroupMarketingDivisionDto> GetGroupMarketingDivisions();
        GroupStaffDto AddGroupStaff(GroupStaffSaveDto groupStaffInfo);
        ICollection<GroupStaffDto> QueryGroupStaff(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        GroupStaffDto ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo);
        int CountGroupStaff(FilterInfo filterInfo = null);
        GroupStaffDto GetGroupStaff(Guid groupStaffId);
        GroupStaffDto GetGroupStaffCustomerInfo(Guid groupStaffId);
    }
}
