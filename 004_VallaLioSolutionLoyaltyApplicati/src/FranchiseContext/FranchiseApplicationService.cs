/*
 * Application-facing facade for franchise groups, branch offices and franchise staff that turns
 * domain entities into DTOs for callers. Each public method builds a fresh FranchiseService over
 * the shared LoyaltyApplicationCtx, makes exactly one domain call and passes the result through a
 * private adapter helper. UserManagementSvc is handed on only by the add and modify operations for
 * staff and groups. The three paged queries turn a provider-incompatibility failure into a
 * DistributedServiceException carrying the FailedConnectDatabase code; every other method lets
 * exceptions propagate untouched.
 */
using System;
using System.Collections.Generic;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;

namespace VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext
{
	internal class FranchiseApplicationService : IFranchiseApplicationService
	{
		/// <summary>
		/// Read on every call and passed into each new FranchiseService, so whatever context is
		/// assigned at call time is the one the domain service works against.
		/// </summary>
		public IDataContext LoyaltyApplicationCtx { get; set; }
		/// <summary>
		/// Used only by AddFranchiseStaff, ModifyFranchiseStaff, AddFranchiseGroup and
		/// ModifyFranchiseGroup, which pass it alongside the save DTO; lookups, queries and counts
		/// never touch it.
		/// </summary>
		public IUserManagementApplicationService UserManagementSvc { get; set; }
		
		public BranchOfficeDto AddBranchOffice(BranchOfficeDto branchOfficeInfo)
		{
			// A new domain service per call means no service-level state survives between calls;
			// the data context is the only thing shared.
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			// If the domain call yields null, AdaptBranchOfficeToDto returns null instead of an
			// empty DTO.
			return AdaptBranchOfficeToDto(service.AddBranchOffice(branchOfficeInfo));
		}

		public FranchiseStaffDto AddFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseStaffToDto(service.AddFranchiseStaff(franchiseStaffInfo, UserManagementSvc));
		}
		
		/// <summary>
		/// Paging, sort and filter arguments go to the domain query unchanged, with the result
		/// scoped by franchiseGroupId; unlike QueryBranchOffice, this query takes a single
		/// FilterInfo rather than a collection.
		/// </summary>
		public ICollection<FranchiseStaffDto> QueryFranchiseStaff(Guid franchiseGroupId, int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
		{
			try
			{
				FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
				return AdaptListFranchiseStaffToDto(service.QueryFranchiseStaff(franchiseGroupId, pageIndex, pageSize, sortInfo, filterInfo));
			}
			catch (SystemException ex)
			{
				// ProviderIncompatibleException is a SystemException, so the outer catch sees it
				// first and this check picks it out to rethrow it as the service-level
				// database-connection error with its code.
				if (ex is System.Data.Entity.Core.ProviderIncompatibleException)
					throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
				// A bare throw keeps the original stack trace for every other SystemException;
				// exceptions outside SystemException are never caught here at all.
				throw;
			}
		}

		public BranchOfficeDto ModifyBranchOffice(BranchOfficeDto branchOfficeInfo)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptBranchOfficeToDto(service.ModifyBranchOffice(branchOfficeInfo));
		}
		public FranchiseStaffDto ModifyFranchiseStaff(FranchiseStaffSaveDto franchiseStaffInfo)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseStaffToDto(service.ModifyFranchiseStaff(franchiseStaffInfo, UserManagementSvc));
		}

		public ICollection<BranchOfficeDto> QueryBranchOffice(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, ICollection<FilterInfo> filterInfo = null)
		{
			try
			{
				FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
				return AdaptListBranchOfficeToDto(service.QueryBranchOffice(pageIndex, pageSize, sortInfo, filterInfo));
			}
			catch (SystemException ex)
			{
				if (ex is System.Data.Entity.Core.ProviderIncompatibleException)
					throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
				throw;
			}
		}

		/// <summary>
		/// Counts are not wrapped in the translation block, so a provider failure here reaches the
		/// caller as the raw exception rather than FailedConnectDatabase.
		/// </summary>
		public int CountBranchOffice(ICollection<FilterInfo> filterInfo = null)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return service.CountBranchOffice(filterInfo);
		}
		public int CountFranchiseStaff(Guid franchiseGroupId, FilterInfo filterInfo = null)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return service.CountFranchiseStaff(franchiseGroupId, filterInfo);
		}

		public BranchOfficeDto GetBranchOffice(Guid branchOfficeId)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptBranchOfficeToDto(service.GetBranchOffice(branchOfficeId));
		}
		public BranchOfficeDto GetBranchOffice(string groupCode)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptBranchOfficeToDto(service.GetBranchOffice(groupCode));
		}
		public FranchiseStaffDto GetFranchiseStaff(Guid franchiseStaffId)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseStaffToDto(service.GetFranchiseStaff(franchiseStaffId));
		}
		public FranchiseStaffDto GetFranchiseStaffCustomerInfo(Guid franchiseStaffId)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			// Same lookup as GetFranchiseStaff(Guid), but the customer-info helper also sets
			// IsCustomer on the resulting DTO.
			return AdaptFranchiseStaffCustomerInfoToDto(service.GetFranchiseStaff(franchiseStaffId));
		}
		public FranchiseStaffDto GetFranchiseStaff(string uidCode, string uidSerie)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseStaffToDto(service.GetFranchiseStaff(uidCode, uidSerie));
		}
		
		public FranchiseGroupDto AddFranchiseGroup(FranchiseGroupSaveDto franchiseInfo)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseToDto(service.AddFranchiseGroup(franchiseInfo, UserManagementSvc));
		}

		public FranchiseGroupDto ModifyFranchiseGroup(FranchiseGroupSaveDto franchiseInfo)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseToDto(service.ModifyFranchiseGroup(franchiseInfo, UserManagementSvc));
		}

		public ICollection<FranchiseGroupDto> QueryFranchiseGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
		{
			try
			{
				FranchiseService franchiseService = new FranchiseService(LoyaltyApplicationCtx);
				return AdaptListFranchiseToDto(franchiseService.QueryFranchiseGroup(pageIndex, pageSize, sortInfo, filterInfo));
			}
			catch (SystemException ex)
			{
				if (ex is System.Data.Entity.Core.ProviderIncompatibleException)
					throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
				throw;
			}
		}

		public int CountFranchiseGroup(FilterInfo filterInfo = null)
		{
			FranchiseService franchiseService = new FranchiseService(LoyaltyApplicationCtx);
			return franchiseService.CountFranchiseGroup(filterInfo);
		}
		public FranchiseGroupDto GetFranchiseGroup(Guid franchiseGroupId)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseToDto(service.GetFranchiseGroup(franchiseGroupId));
		}
		public FranchiseGroupDto GetFranchiseGroup(String code)
		{
			FranchiseService service = new FranchiseService(LoyaltyApplicationCtx);
			return AdaptFranchiseToDto(service.GetFranchiseGroup(code));
		}

		#region Métodos de apoyo

		private static FranchiseGroupDto AdaptFranchiseToDto(FranchiseGroup franchiseGroup)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			// Null in gives null out, so callers of the Get methods receive null for a missing
			// entity rather than an exception from the adapter.
			return franchiseGroup != null ? adapter.Adapt<FranchiseGroupDto>(franchiseGroup) : null;
		}
		private static FranchiseStaffDto AdaptFranchiseStaffToDto(FranchiseStaff franchiseStaff)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			return franchiseStaff != null ? adapter.Adapt<FranchiseStaffDto>(franchiseStaff) : null;
		}
		private static FranchiseStaffDto AdaptFranchiseStaffCustomerInfoToDto(FranchiseStaff franchiseStaff)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			// The adapter runs before any null check; the DTO check that follows guards only the
			// IsCustomer assignment.
			FranchiseStaffDto franchiseStaffDto = adapter.Adapt<FranchiseStaffDto>(franchiseStaff);
			if (franchiseStaffDto != null)
			{
				// Derived from the linked person: a staff member whose Staff.Person.Customer is
				// set gets IsCustomer true, and false when that Customer is null.
				franchiseStaffDto.IsCustomer = franchiseStaff.Staff.Person.Customer != null;
			}
			return franchiseStaffDto;
		}
		private static BranchOfficeDto AdaptBranchOfficeToDto(BranchOffice branchOffice)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			return branchOffice != null ? adapter.Adapt<BranchOfficeDto>(branchOffice) : null;
		}
		private static ICollection<FranchiseGroupDto> AdaptListFranchiseToDto(IEnumerable<FranchiseGroup> franchises)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			// The list helpers have no null check; whatever the adapter produces for the sequence
			// is returned as a List of DTOs.
			return adapter.Adapt<List<FranchiseGroupDto>>(franchises);
		}
		private static ICollection<BranchOfficeDto> AdaptListBranchOfficeToDto(IEnumerable<BranchOffice> branchOffices)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			return adapter.Adapt<List<BranchOfficeDto>>(branchOffices);
		}
		private static ICollection<FranchiseStaffDto> AdaptListFranchiseStaffToDto(IEnumerable<FranchiseStaff> franchiseStaffList)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			return adapter.Adapt<List<FranchiseStaffDto>>(franchiseStaffList);
		}

		#endregion
	}
}
