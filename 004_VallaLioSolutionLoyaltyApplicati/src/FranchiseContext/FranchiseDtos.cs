using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext
{
    public class BranchOfficeDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid FranchiseGroupId { get; set; }
    }

    public class FranchiseGroupDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public Guid UserId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
    }

    /// <summary>A franchise group with its user account (UserName, Password, Email); a null Password keeps the current one.</summary>
    public class FranchiseGroupSaveDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A staff member of a franchise group; IsCustomer tells whether the person is also a customer.</summary>
    public class FranchiseStaffDto
    {
        public Guid Id { get; set; }
        public StaffDto Staff { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public Guid UserId { get; set; }
        public bool IsCustomer { get; set; }
    }

    /// <summary>A staff member of a franchise group: the person of the document and a user account; a null Password keeps the current one.</summary>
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

    /// <summary>A franchise group as FranchiseSvcHelper projects it.</summary>
    public class FranchiseDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public AddressDto Address { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public Guid UserId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public ICollection<FranchisePhoneDto> Phones { get; set; }
    }

    public class FranchisePhoneDto
    {
        public int Id { get; set; }
    }
}
