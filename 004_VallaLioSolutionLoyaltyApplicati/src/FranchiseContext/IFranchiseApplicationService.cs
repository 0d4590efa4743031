/*
 * Declares the franchise service contract: franchise groups, branch offices and franchise staff,
 * each with add, modify, lookup by id or by code, a paged query and a count. Each Count takes the
 * same filter arguments as its Query, so one filter gives both a page and its total. Staff and
 * groups are written through save DTOs and read back as plain DTOs, while branch offices use one
 * DTO both ways.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext
{
    public interface IFranchiseApplicationService
    {
        BranchOfficeDto AddBranchOffice(BranchOfficeDto branchOfficeInfo);
        FranchiseStaffDto AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo);
        ICollection<FranchiseStaffDto> QueryFranchiseStaff(Guid franchiseGroupId, int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        BranchOfficeDto ModifyBranchOffice(BranchOfficeDto branchOfficeInfo);
        FranchiseStaffDto ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo);
        /// <summary>
        /// Branch offices take a collection of FilterInfo rather than a single one, and are not
        /// scoped by group, whereas staff queries and counts need the franchiseGroupId.
        /// </summary>
        ICollection<BranchOfficeDto> QueryBranchOffice(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);
        int CountBranchOffice(ICollection<FilterInfo> filterInfo = null);
        int CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo = null);
        BranchOfficeDto GetBranchOffice(Guid branchOfficeId);
        BranchOfficeDto GetBranchOffice(string groupCode);
        FranchiseStaffDto GetFranchiseStaff(Guid franchiseStaffId);
        FranchiseStaffDto GetFranchiseStaffCustomerInfo(Guid franchiseStaffId);
        FranchiseStaffDto GetFranchiseStaff(string uidCode, string uidSerie);
        FranchiseGroupDto AddFranchiseGroup(FranchiseGroupSaveDto franchiseInfo);
        FranchiseGroupDto ModifyFranchiseGroup(FranchiseGroupSaveDto franchiseInfo);
        ICollection<FranchiseGroupDto> QueryFranchiseGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        int CountFranchiseGroup(FilterInfo filterInfo = null);
        FranchiseGroupDto GetFranchiseGroup(Guid franchiseGroupId);
        FranchiseGroupDto GetFranchiseGroup(string code);
    }
}
