/*
 * Application-facing facade for group staff and group marketing divisions, mapping GroupService
 * results into DTOs. Each public method creates a GroupService over the shared
 * LoyaltyApplicationCtx, makes one domain call and adapts the result. UserManagementSvc reaches
 * the domain only through the add and modify staff calls. Only QueryGroupStaff translates a
 * provider-incompatibility failure into the FailedConnectDatabase service exception.
 */
using System;
using System.Collections.Generic;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;

namespace VallaLio.Solution.LoyaltyApplication.Service.GroupContext
{
	internal class GroupApplicationService : IGroupApplicationService
	{
		public IDataContext LoyaltyApplicationCtx { get; set; }
		public IUserManagementApplicationService UserManagementSvc { get; set; }

		/// <summary>
		/// The getter calls the factory each time it is read, so every Adapt call below works with
		/// the adapter the factory hands back at that moment.
		/// </summary>
		private static ITypeAdapter Adapter
		{
			get { return TypeAdapterFactory.CreateTypeAdapter(); }
		}

		public ICollection<VallaLio.Solution.LoyaltyApplication.Service.BaseDto.GroupMarketingDivisionDto> GetGroupMarketingDivisions()
		{
			var groupService = new GroupService(LoyaltyApplicationCtx);
			// The divisions are adapted straight into a list of the shared BaseDto type, and no
			// exception translation is applied here.
			return Adapter.Adapt<List<VallaLio.Solution.LoyaltyApplication.Service.BaseDto.GroupMarketingDivisionDto>>(groupService.GetGroupMarketingDivisions());
		}

		public GroupStaffDto AddGroupStaff(GroupStaffSaveDto groupStaffInfo)
		{
			var groupService = new GroupService(LoyaltyApplicationCtx);
			return AdaptGroupStaffToDto(groupService.AddGroupStaff(groupStaffInfo, UserManagementSvc));
		}

		public ICollection<GroupStaffDto> QueryGroupStaff(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
		{
			try
			{
				var groupService = new GroupService(LoyaltyApplicationCtx);
				return AdaptListGroupStaffToDto(groupService.QueryGroupStaff(pageIndex, pageSize, sortInfo, filterInfo));
			}
			catch (SystemException ex)
			{
				// Same translation as in the franchise queries: only this provider exception
				// becomes DistributedServiceException, and the bare throw below rethrows every
				// other SystemException with its stack intact.
				if (ex is System.Data.Entity.Core.ProviderIncompatibleException)
					throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
				throw;
			}
		}

		public GroupStaffDto ModifyGroupStaff(GroupStaffSaveDto groupStaffInfo)
		{
			var groupService = new GroupService(LoyaltyApplicationCtx);
			return AdaptGroupStaffToDto(groupService.ModifyGroupStaff(groupStaffInfo, UserManagementSvc));
		}

		public int CountGroupStaff(FilterInfo filterInfo = null)
		{
			var groupService = new GroupService(LoyaltyApplicationCtx);
			return groupService.CountGroupStaff(filterInfo);
		}

		public GroupStaffDto GetGroupStaff(Guid groupStaffId)
		{
			var service = new GroupService(LoyaltyApplicationCtx);
			return AdaptGroupStaffToDto(service.GetGroupStaff(groupStaffId));
		}

		public GroupStaffDto GetGroupStaffCustomerInfo(Guid groupStaffId)
		{
			var service = new GroupService(LoyaltyApplicationCtx);
			return AdaptGroupStaffCustomerInfoDto(service.GetGroupStaff(groupStaffId));
		}

		#region Methods

		private static GroupStaffDto AdaptGroupStaffToDto(GroupStaff groupStaff)
		{
			// A null GroupStaff yields null, so GetGroupStaff reports a missing record as null.
			return groupStaff != null ? Adapter.Adapt<GroupStaffDto>(groupStaff) : null;
		}
		private static GroupStaffDto AdaptGroupStaffCustomerInfoDto(GroupStaff groupStaff)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			GroupStaffDto groupStaffDto = adapter.Adapt<GroupStaffDto>(groupStaff);
			if (groupStaffDto != null)
			{
				// IsCustomer is true only when the staff member's linked person has a Customer;
				// with Customer null it is false.
				groupStaffDto.IsCustomer = groupStaff.Staff.Person.Customer != null;
			}
			return groupStaffDto;
		}
		private static ICollection<GroupStaffDto> AdaptListGroupStaffToDto(IEnumerable<GroupStaff> groupStaffList)
		{
			return Adapter.Adapt<List<GroupStaffDto>>(groupStaffList);
		}

		#endregion
	}
}
