using System;

using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;

using VallaLio.Seed.NLayer.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Solution.SmartLoyalty.Service.GroupContext
{
    /// <summary>
    /// Application service for group staff and bulk point grants. Each method builds a new
    /// GroupService over SmartLoyaltyCtx, which must be set beforehand.
    /// </summary>
    internal class GroupApplicationService : IGroupApplicationService
    {
        #region IGroupApplicationService Members

        /// <summary>
        /// Masive Employee Points Asignation
        /// </summary>
        /// <param name="masiveEmployeePointsAsignationInfo">Masive Employee Points Asignation Info</param>
        /// <returns>Masive Employee Points Asignation result</returns>
        public MasiveEmployeePointsAsignationDto MasivePointsAsignment(MasiveEmployeePointsAsignationDto masiveEmployeePointsAsignationInfo)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            // The domain service's DTO is returned directly with no adapter step. It needs
            // CustomerSvc assigned, because that service is passed in for the point grants.
            return (svc.MasivePointsAsignment(masiveEmployeePointsAsignationInfo, this.CustomerSvc));
        }

        #endregion

        #region IGroupApplicationService Members

        /// <summary>
        /// Add Group Staff
        /// </summary>
        /// <param name="groupStaffInfo">Group Staff to add</param>
        /// <returns>Group Staff added</returns>
        public GroupStaffDto AddGroupStaff(GroupStaffSaveDto groupStaffInfo)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            // Adding and modifying staff also depend on UserManagementSvc being assigned.
            return (GroupAdapter.AdaptToGroupStaffDto(svc.AddGroupStaff(groupStaffInfo, this.UserManagementSvc)));
        }

        /// <summary>
        /// Query the GroupStaff
        /// </summary>
        /// <param name="pageIndex">Page Numbe to get</param>
        /// <param name="pageSize">Page Size</param>
        /// <param name="sortInfo">Sort to apply</param>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>List of GroupStaff</returns>
        public ICollection<GroupStaffDto> QueryGroupStaff(Int32 pageIndex, Int32 pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                GroupService svc = new GroupService(this.SmartLoyaltyCtx);
                // ToList keeps enumeration inside the try so a DataException during reading is
                // converted to a service error.
                return (svc.QueryGroupStaff(pageIndex, pageSize, sortInfo, filterInfo).Select(r => GroupAdapter.AdaptToGroupStaffDto(r)).ToList());
            }
            catch (DataException)
            {
                // Callers get only the FailedConnectDatabase code and message; the DataException
                // itself is not attached.
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }

        #endregion

        #region IGroupApplicationService Members

        /// <summary>
        /// Modify Group Staff
        /// </summary>
        /// <param name="groupStaffInfo">Group Staff Info to Modify</param>
        /// <returns>Group Staff Modified</returns>
        public GroupStaffDto ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            return (GroupAdapter.AdaptToGroupStaffDto(svc.ModifyGroupStaff(groupStaffInfo, this.UserManagementSvc)));
        }

        #endregion

        #region IGroupApplicationService Members

        /// <summary>
        /// Count the number of Group Staff
        /// </summary>
        /// <param name="filterInfo">Filter to apply</param>
        /// <returns>Number of Group Staff</returns>
        public Int32 CountGroupStaff(FilterInfo filterInfo = null)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            // No DataException translation here, unlike QueryGroupStaff, so database errors reach
            // the caller in their raw form.
            return (svc.CountGroupStaff(filterInfo));
        }

        #endregion

        #region IGroupApplicationService Members

        /// <summary>
        /// Get GroupStaff
        /// </summary>
        /// <param name="groupStaffId">Group Staff's Id used to recover</param>
        /// <returns>Group Staff found</returns>
        public GroupStaffDto GetGroupStaff(Guid groupStaffId)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            return (GroupAdapter.AdaptToGroupStaffDto(svc.GetGroupStaff(groupStaffId)));
        }

        #endregion

        #region IGroupApplicationService Members

        /// <summary>
        /// Get GroupStaffCustomerInfo
        /// </summary>
        /// <param name="groupStaffId">Group Staff's Id used to recover</param>
        /// <returns>Group Staff found</returns>
        public GroupStaffDto GetGroupStaffCustomerInfo(Guid groupStaffId)
        {
            GroupService svc = new GroupService(this.SmartLoyaltyCtx);
            // Performs the same lookup and mapping as GetGroupStaff; both return identical results
            // for the same id.
            return (GroupAdapter.AdaptToGroupStaffDto(svc.GetGroupStaff(groupStaffId)));
        }

        #endregion

        public IDataContext SmartLoyaltyCtx
        {
            get;
            set;
        }

        public VallaLio.Business.Membership.Service.UserManagement.IUserManagementApplicationService UserManagementSvc
        {
            get;
            set;
        }


        /// <summary>
        /// Needed only by MasivePointsAsignment; it is passed through to the domain service.
        /// </summary>
        public VallaLio.Solution.SmartLoyalty.Service.CustomerContext.ICustomerApplicationService CustomerSvc
        {
            get;
            set;
        }
    }
}
