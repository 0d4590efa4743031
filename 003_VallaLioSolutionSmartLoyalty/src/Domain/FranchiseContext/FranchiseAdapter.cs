/*
 * Turns franchise entities into the DTOs returned by the service layer, building each DTO member
 * by member. Every method returns null for a null input. Navigations that may be missing, such as
 * an office's address or a staff member's person, are read with null checks, so an incomplete
 * graph yields null fields instead of an exception.
 */
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    public static class FranchiseAdapter
    {
        /// <summary>ValidToDateManualExchange stays null: QueryBranchOffice fills it while it is in force.</summary>
        public static BranchOfficeDto AdaptToBranchOfficeDto(BranchOffice branchOffice)
        {
            if (branchOffice == null) return null;
            // LocationId is taken from the address, so an office without one gets null.
            return new BranchOfficeDto
            {
                Id = branchOffice.Id,
                Code = branchOffice.Code,
                Name = branchOffice.Name,
                FranchiseGroupId = branchOffice.FranchiseGroupId,
                ActivatedDate = branchOffice.ActivatedDate,
                DeactivatedDate = branchOffice.DeactivatedDate,
                LocationId = branchOffice.Address == null ? (int?)null : branchOffice.Address.LocationId
            };
        }

        /// <summary>
        /// Copies the enablement's dates as they are; a null DeactivatedDate marks the one in
        /// force, which is how FranchiseService reads it.
        /// </summary>
        public static ManualExchangeEnabledDto AdaptToManualExchangeEnabledDto(ManualExchangeEnabled manualExchangeEnabled)
        {
            if (manualExchangeEnabled == null) return null;
            return new ManualExchangeEnabledDto
            {
                Id = manualExchangeEnabled.Id,
                BranchOfficeId = manualExchangeEnabled.BranchOfficeId,
                ValidToDate = manualExchangeEnabled.ValidToDate,
                CreateDate = manualExchangeEnabled.CreateDate,
                DeactivatedDate = manualExchangeEnabled.DeactivatedDate
            };
        }

        /// <summary>
        /// Carries only the office key and its current group key, the shape that
        /// MigrateBranchOfficeToFranchiseGroup takes.
        /// </summary>
        public static MigrateBranchOfficeDto AdaptToMigrateBranchOfficeDto(BranchOffice branchOffice)
        {
            if (branchOffice == null) return null;
            return new MigrateBranchOfficeDto { BranchOfficeId = branchOffice.Id, FranchiseGroupId = branchOffice.FranchiseGroupId };
        }

        /// <summary>
        /// UserId is the group's own account key; no address or phones are copied.
        /// </summary>
        public static FranchiseGroupDto AdaptToFranchiseGroupDto(FranchiseGroup franchiseGroup)
        {
            if (franchiseGroup == null) return null;
            return new FranchiseGroupDto { Id = franchiseGroup.Id, Code = franchiseGroup.Code, Name = franchiseGroup.Name, UserId = franchiseGroup.UserId };
        }

        public static FranchiseStaffDto AdaptToFranchiseStaffDto(FranchiseStaff franchiseStaff)
        {
            if (franchiseStaff == null) return null;
            // A missing Staff or Person leaves every person field null.
            Person person = franchiseStaff.Staff == null ? null : franchiseStaff.Staff.Person;
            // IsCustomer is true only when a person exists and has a Customer.
            return new FranchiseStaffDto
            {
                Id = franchiseStaff.Id,
                FranchiseGroupId = franchiseStaff.FranchiseGroupId,
                UserId = franchiseStaff.UserId,
                UidCode = person == null ? null : person.UidCode,
                UidSerie = person == null ? null : person.UidSerie,
                FirstName = person == null ? null : person.FirstName,
                LastName = person == null ? null : person.LastName,
                Email = person == null ? null : person.Email,
                IsCustomer = person != null && person.Customer != null
            };
        }
    }
}
