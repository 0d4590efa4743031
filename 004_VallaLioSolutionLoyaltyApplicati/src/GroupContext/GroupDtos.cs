using System;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.GroupContext
{
    /// <summary>A staff member of the group, under DependOfId; IsCustomer tells whether the person is also a customer.</summary>
    public class GroupStaffDto
    {
        public Guid Id { get; set; }
        public StaffDto Staff { get; set; }
        public Guid? DependOfId { get; set; }
        public Guid UserId { get; set; }
        public bool IsCustomer { get; set; }
    }

    /// <summary>A staff member of the group: the person of the document and a user account; a null Password keeps the current one.</summary>
    public class GroupStaffSaveDto
    {
        public Guid Id { get; set; }
        public Guid? DependOfId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
