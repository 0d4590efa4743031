/*
 * Declares the group staff operations. Adding and modifying take a GroupStaffSaveDto and return a
 * GroupStaffDto, and lookups go by Guid. Listing is paged with sort info and an optional
 * FilterInfo, and CountGroupStaff takes the same filter. A bulk call gives points to many
 * employees at once and returns its input type.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.GroupContext
{
    public interface IGroupApplicationService
    {
        MasiveEmployeePointsAsignationDto MasivePointsAsignment(MasiveEmployeePointsAsignationDto masiveEmployeePointsAsignationInfo);
        GroupStaffDto AddGroupStaff(GroupStaffSaveDto groupStaffInfo);
        ICollection<GroupStaffDto> QueryGroupStaff(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        GroupStaffDto ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo);
        int CountGroupStaff(FilterInfo filterInfo = null);
        GroupStaffDto GetGroupStaff(Guid groupStaffId);
        GroupStaffDto GetGroupStaffCustomerInfo(Guid groupStaffId);
    }
}
