using System;

namespace VallaLio.Solution.SmartLoyalty.Service.FranchiseContext
{
    public class BranchOfficeDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public DateTimeOffset? ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        /// <summary>The city of the office's address, or null.</summary>
        public int? LocationId { get; set; }
        /// <summary>Valid-to date of the office's manual exchange; QueryBranchOffice fills it while it is in force.</summary>
        public DateTimeOffset? ValidToDateManualExchange { get; set; }
    }

    /// <summary>Manual exchange enabled for a branch office until ValidToDate.</summary>
    public class ManualExchangeEnabledDto
    {
        public int Id { get; set; }
        public Guid BranchOfficeId { get; set; }
        public DateTimeOffset ValidToDate { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
    }

    /// <summary>A branch office to move to another franchise group.</summary>
    public class MigrateBranchOfficeDto
    {
        public Guid BranchOfficeId { get; set; }
        public Guid FranchiseGroupId { get; set; }
    }

    public class FranchiseGroupDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid UserId { get; set; }
    }

    /// <summary>A franchise group with its user account (Password null keeps the current one on modify).</summary>
    public class FranchiseGroupSaveDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
    }

    public class FranchiseStaffDto
    {
        public Guid Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public Guid UserId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsCustomer { get; set; }
    }

    /// <summary>A franchise staff member, its person and its user account (Password null keeps the current one on modify).</summary>
    public class FranchiseStaffSaveDto
    {
        public Guid Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
