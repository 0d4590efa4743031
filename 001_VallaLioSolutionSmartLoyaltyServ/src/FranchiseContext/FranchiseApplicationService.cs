using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;

using VallaLio.Seed.NLayer.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Seed.NLayer.ExceptionHandling;
using System;

namespace VallaLio.Solution.SmartLoyalty.Service.FranchiseContext
{
    /// <summary>
    /// Application service for branch offices, franchise groups, franchise staff and
    /// manual-exchange permissions. Each method creates its own FranchiseService over
    /// SmartLoyaltyCtx, so SmartLoyaltyCtx must be set before use.
    /// </summary>
    internal class FranchiseApplicationService : IFranchiseApplicationService
    {
        #region IFranchiseApplicationService Members

        /// <summary>
        /// Add Branch Office
        /// </summary>
        /// <param name="branchOfficeInfo">Branch office Info</param>
        /// <returns>Branch office added</returns>
        public BranchOfficeDto AddBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToBranchOfficeDto(svc.AddBranchOffice(branchOfficeInfo)));
        }

        /// <summary>
        /// Add Manual Exchange Enabled
        /// </summary>
        /// <param name="manualExchangeEnabledInfo">Manual Exchange Enabled Info</param>
        /// <returns>Manual Exchange Enabled added</returns>
        public ManualExchangeEnabledDto AddManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToManualExchangeEnabledDto(svc.AddManualExchangeEnabled(manualExchangeEnabledInfo)));
        }

        /// <summary>
        /// Deactivate Manual Exchange Enabled.
        /// </summary>
        /// <param name="manualExchangeEnabledInfo">Manual Exchange Enabled  to deactivate</param>
        /// <returns>True: if deactivate is successfull</returns>
        public Boolean DeactivateManualExchangeEnabled(ManualExchangeEnabledDto manualExchangeEnabledInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (svc.DeactivateManualExchangeEnabled(manualExchangeEnabledInfo));
        }

        /// <summary>
        /// Deactivate Branch Office. The Branch office is not deleted at all, 
        /// it's just deactivated to conserve the traceability for all operations
        /// </summary>
        /// <param name="branchOfficeInfo">Branch office  to deactivate</param>
        /// <returns>True: if deactivate is successfull</returns>
        public Boolean DeactivateBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (svc.DeactivateBranchOffice(branchOfficeInfo));
        }

        /// <summary>
        /// Activate Branch Office.
        /// </summary>
        /// <param name="branchOfficeInfo">Branch office  to activate</param>
        /// <returns>True: if activate is successfull</returns>
        public Boolean ActivateBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (svc.ActivateBranchOffice(branchOfficeInfo));
        }
        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Add Franchise Staff
        /// </summary>
        /// <param name="franchiseStaffInfo">Franchise Staff to add</param>
        /// <returns>Franchise Staff added</returns>
        public FranchiseStaffDto AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // Staff changes also go through UserManagementSvc, so both it and SmartLoyaltyCtx must
            // be assigned before this is called.
            return (FranchiseAdapter.AdaptToFranchiseStaffDto(svc.AddFranchiseStaff(franchiseStaffInfo, this.UserManagementSvc)));
        }

        /// <summary>
        /// Query the FranchiseStaff
        /// </summary>
        /// <param name="pageIndex">Page Numbe to get</param>
        /// <param name="pageSize">Page Size</param>
        /// <param name="sortInfo">Sort to apply</param>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>List of FranchiseStaff</returns>
        public ICollection<FranchiseStaffDto> QueryFranchiseStaff(Guid franchiseGroupId, Int32 pageIndex, Int32 pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
                // Results are limited to the given franchise group; ToList keeps query execution
                // inside the try so DataException is translated.
                return (svc.QueryFranchiseStaff(franchiseGroupId, pageIndex, pageSize, sortInfo, filterInfo).Select(r => FranchiseAdapter.AdaptToFranchiseStaffDto(r)).ToList());
            }
            catch (DataException)
            {
                // Translation drops the original exception; callers see only the
                // FailedConnectDatabase code and message.
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Modify Branch Office
        /// </summary>
        /// <param name="branchOfficeInfo">Branch Office Info to Modify</param>
        /// <returns>Modified Branch Office</returns>
        public BranchOfficeDto ModifyBranchOffice(BranchOfficeDto branchOfficeInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToBranchOfficeDto(svc.ModifyBranchOffice(branchOfficeInfo)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Migrate Branch Office to Franchise Group
        /// </summary>
        /// <param name="branchOfficeInfo">Branch Office Info to migrate</param>
        /// <returns>Migrated Branch Office</returns>
        public MigrateBranchOfficeDto MigrateBranchOfficeToFranchiseGroup(MigrateBranchOfficeDto branchOfficeInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // The result is mapped back to a MigrateBranchOfficeDto, not a BranchOfficeDto, so it
            // mirrors the migration request shape.
            return (FranchiseAdapter.AdaptToMigrateBranchOfficeDto(svc.MigrateBranchOfficeToFranchiseGroup(branchOfficeInfo)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Modify Franchise Staff
        /// </summary>
        /// <param name="franchiseStaffInfo">Franchise Staff Info to Modify</param>
        /// <returns>Franchise Staff Modified</returns>
        public FranchiseStaffDto ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseStaffDto(svc.ModifyFranchiseStaff(franchiseStaffInfo, this.UserManagementSvc)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Query the Branch Office
        /// </summary>
        /// <param name="pageIndex">Page Numbe to get</param>
        /// <param name="pageSize">Page Size</param>
        /// <param name="sortInfo">Sort to apply</param>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>List of Branch Office</returns>
        public ICollection<BranchOfficeDto> QueryBranchOffice(Int32 pageIndex, Int32 pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
        {
            try
            {
                FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
                // The page is materialized first, so the manual-exchange lookups below run once
                // per returned branch office, not over the whole table.
                List<BranchOfficeDto> branchOfficeList = svc.QueryBranchOffice(pageIndex, pageSize, sortInfo, filterInfo).Select(r => FranchiseAdapter.AdaptToBranchOfficeDto(r)).ToList();

                /// Se listan todos los registros de Branch Office y se iteran para
                /// consultar el valor de la vigencia de Manual Exchange de forma automatica
                if (branchOfficeList.Any())
                {
                    // Each branch office costs one more call to the domain service here, plus a
                    // second call when the date is current. A page of 20 offices can therefore
                    // make up to 40 extra lookups.
                    foreach (var branchOffice in branchOfficeList)
                    {
                        // A null result leaves ValidToDateManualExchange as the adapter set it.
                        DateTimeOffset? validToDateManualExchange = svc.GetBranchOfficeManualExchangeValidToDate(branchOffice.Id);
                        if (validToDateManualExchange.HasValue)
                        {
                            /// Se verifica si la vigencia de Manual Exchange es mayor o igual a la fecha actual
                            if (validToDateManualExchange.Value.Date.CompareTo(DateTimeOffset.UtcNow.Date) >= 0)
                            {
                                // The date is looked up again rather than reusing
                                // validToDateManualExchange, so the stored value comes from this
                                // second call.
                                branchOffice.ValidToDateManualExchange = svc.GetBranchOfficeManualExchangeValidToDate(branchOffice.Id);
                            }
                        }
                    }
                }

                return branchOfficeList;
            }
            catch (DataException)
            {
                // Covers DataException from both the page query and the per-office date lookups.
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Count the number of Branch Office
        /// </summary>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>Number of Branch Office</returns>
        public Int32 CountBranchOffice(ICollection<FilterInfo> filterInfo = null)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // A null filter is passed straight to the domain service; this layer does not catch
            // DataException here.
            return (svc.CountBranchOffice(filterInfo));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Count the number of Franchise Staff
        /// </summary>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>Number of Franchise Staff</returns>
        public Int32 CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo = null)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // The count is limited to the franchise group, matching QueryFranchiseStaff, so page
            // totals line up when the same filter is used.
            return (svc.CountFranchiseStaff(franchiseGroupId, filterInfo));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get Branch Office
        /// </summary>
        /// <param name="branchOfficeId">Branch Office's Id used to recover</param>
        /// <returns>Branch Office found</returns>
        public BranchOfficeDto GetBranchOffice(Guid branchOfficeId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToBranchOfficeDto(svc.GetBranchOffice(branchOfficeId)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get BranchOffice By BranchOfficeCode
        /// </summary>
        /// <param name="branchOfficeCode">BranchOffice's Code</param>
        /// <returns>BranchOffice found</returns>
        public BranchOfficeDto GetBranchOffice(string branchOfficeCode)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // This overload looks up by code instead of Guid; a string argument selects it.
            return (FranchiseAdapter.AdaptToBranchOfficeDto(svc.GetBranchOffice(branchOfficeCode)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get Manual Exchange Enabled
        /// </summary>
        /// <param name="branchOfficeId">Branch Office's Id used to recover</param>
        /// <returns>Manual Exchange Enabled found</returns>
        public ManualExchangeEnabledDto GetManualExchangeEnabled(Guid branchOfficeId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToManualExchangeEnabledDto(svc.GetManualExchangeEnabled(branchOfficeId)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get the Manual Exchange valid-to date of a Branch Office
        /// </summary>
        /// <param name="branchOfficeId">Branch Office's Id used to recover</param>
        /// <returns>Manual Exchange valid-to date, if any</returns>
        public DateTimeOffset? GetBranchOfficeManualExchangeValidToDate(Guid branchOfficeId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // Returns the raw date with no current-date check, unlike QueryBranchOffice, which
            // keeps only dates from today onward.
            return (svc.GetBranchOfficeManualExchangeValidToDate(branchOfficeId));
        }

        #endregion
        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get FranchiseStaff
        /// </summary>
        /// <param name="franchiseStaffId">Franchise Staff's Id used to recover</param>
        /// <returns>Franchise Staff found</returns>
        public FranchiseStaffDto GetFranchiseStaff(Guid franchiseStaffId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseStaffDto(svc.GetFranchiseStaff(franchiseStaffId)));
        }

        /// <summary>
        /// Performs the same lookup and mapping as GetFranchiseStaff(Guid); both return identical
        /// results for the same id.
        /// </summary>
        public FranchiseStaffDto GetFranchiseStaffCustomerInfo(Guid franchiseStaffId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseStaffDto(svc.GetFranchiseStaff(franchiseStaffId)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get FranchiseStaff By Code and Serial of the employee card
        /// </summary>
        /// <param name="uidCode">employee card code</param>
        /// <param name="uidSerie">employee card serie</param>
        /// <returns>FranchiseStaff found</returns>
        public FranchiseStaffDto GetFranchiseStaff(string uidCode, string uidSerie)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            // Looks staff up by the pair of card code and serie, in that argument order.
            return (FranchiseAdapter.AdaptToFranchiseStaffDto(svc.GetFranchiseStaff(uidCode, uidSerie)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Add Franchise Group
        /// </summary>
        /// <param name="franchiseInfo">Franchise Group to add</param>
        /// <returns>Franchise Group added</returns>
        public FranchiseGroupDto AddFranchiseGroup(FranchiseGroupSaveDto franchiseInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);            
            // The group is saved through UserManagementSvc as well, so that property must be
            // assigned first.
            return (FranchiseAdapter.AdaptToFranchiseGroupDto(svc.AddFranchiseGroup(franchiseInfo, this.UserManagementSvc)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Modify Franchise Group
        /// </summary>
        /// <param name="franchiseInfo">Franchise Group to modify</param>
        /// <returns>Franchise Group modified</returns>
        public FranchiseGroupDto ModifyFranchiseGroup(FranchiseGroupSaveDto franchiseInfo)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseGroupDto(svc.ModifyFranchiseGroup(franchiseInfo, this.UserManagementSvc)));
        }

        #endregion

        #region IFranchiseApplicationService Members
        /// <summary>
        /// Query the Franchise Group
        /// </summary>
        /// <param name="pageIndex">Page Numbe to get</param>
        /// <param name="pageSize">Page Size</param>
        /// <param name="sortInfo">Sort to apply</param>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>List of Franchise Group</returns>
        public ICollection<FranchiseGroupDto> QueryFranchiseGroup(Int32 pageIndex, Int32 pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
                // ToList inside the try lets DataException during enumeration become a service
                // error.
                return (svc.QueryFranchiseGroup(pageIndex, pageSize, sortInfo, filterInfo).Select(r => FranchiseAdapter.AdaptToFranchiseGroupDto(r)).ToList());
            }
            catch (DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Count the number of Franchise Group
        /// </summary>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>Number of Franchise Group</returns>
        public Int32 CountFranchiseGroup(FilterInfo filterInfo = null)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (svc.CountFranchiseGroup(filterInfo));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get Franchise Group
        /// </summary>
        /// <param name="franchiseGroupId">Franchise Group's Id used to recover</param>
        /// <returns>Franchise Group found</returns>
        public FranchiseGroupDto GetFranchiseGroup(Guid franchiseGroupId)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseGroupDto(svc.GetFranchiseGroup(franchiseGroupId)));
        }

        #endregion

        #region IFranchiseApplicationService Members

        /// <summary>
        /// Get Franchise Group By code
        /// </summary>
        /// <param name="code">Franchise Group's code</param>
        /// <returns>Franchise Group found</returns>
        public FranchiseGroupDto GetFranchiseGroup(string code)
        {
            FranchiseService svc = new FranchiseService(this.SmartLoyaltyCtx);
            return (FranchiseAdapter.AdaptToFranchiseGroupDto(svc.GetFranchiseGroup(code)));
        }



        #endregion

        /// <summary>
        /// Shared data context for every FranchiseService this instance creates; it is assigned
        /// from outside.
        /// </summary>
        public IDataContext SmartLoyaltyCtx
        {
            get;
            set;
        }

        /// <summary>
        /// Used only by the staff and group add/modify calls; other methods work without it.
        /// </summary>
        public VallaLio.Business.Membership.Service.UserManagement.IUserManagementApplicationService UserManagementSvc
        {
            get;
            set;
        }
    }
}
