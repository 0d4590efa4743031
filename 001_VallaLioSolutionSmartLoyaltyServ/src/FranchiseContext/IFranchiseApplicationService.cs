/*
 * Declares the franchise service over three levels: franchise groups, their branch offices and
 * their staff, plus a branch office's manual exchange window. Group and staff saves take Save DTOs
 * that carry user name and password, but they return plain DTOs without them. Groups and branch
 * offices are found by Guid or by code, and staff by Guid or by document.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.FranchiseContext
{
    public interface IFranchiseApplicationService
    {
        BranchOfficeDto AddBranchOffice(BranchOfficeDto branchOfficeInfo);
        ManualExchangeEnabledDto AddManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo);
        bool DeactivateManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo);
        bool DeactivateBranchOffice(BranchOfficeDto branchOfficeInfo);
        bool ActivateBranchOffice(BranchOfficeDto branchOfficeInfo);
        FranchiseStaffDto AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo);
        /// <summary>
        /// Staff queries and counts are scoped to one franchise group and take a single FilterInfo,
        /// while branch office queries and counts take a collection.
        /// </summary>
        ICollection<FranchiseStaffDto> QueryFranchiseStaff(Guid franchiseGroupId, int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        BranchOfficeDto ModifyBranchOffice(BranchOfficeDto branchOfficeInfo);
        /// <summary>
        /// Returns the same MigrateBranchOfficeDto shape it takes, naming the office and its target
        /// group.
        /// </summary>
        MigrateBranchOfficeDto MigrateBranchOfficeToFranchiseGroup(MigrateBranchOfficeDto branchOfficeInfo);
        FranchiseStaffDto ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo);
        ICollection<BranchOfficeDto> QueryBranchOffice(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null);
        int CountBranchOffice(ICollection<FilterInfo> filterInfo = null);
        int CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo = null);
        BranchOfficeDto GetBranchOffice(Guid branchOfficeId);
        BranchOfficeDto GetBranchOffice(string branchOfficeCode);
        /// <summary>
        /// One call returns the whole enabled record, the other only its nullable valid-to date.
        /// </summary>
        ManualExchangeEnabledDto GetManualExchangeEnabled(Guid branchOfficeId);
        DateTimeOffset? GetBranchOfficeManualExchangeValidToDate(Guid branchOfficeId);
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
