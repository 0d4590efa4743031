using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.GroupContext
{
    public class GroupStaffDto
    {
        public Guid Id { get; set; }
        public Guid? DependOfId { get; set; }
        public Guid UserId { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsCustomer { get; set; }
    }

    /// <summary>A group staff member, its person and its user account (Password null keeps the current one on modify).</summary>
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

    /// <summary>Points given at once to many employees (group staff who are customers); the result tells which got them.</summary>
    public class MasiveEmployeePointsAsignationDto
    {
        public string Note { get; set; }
        public ICollection<EmployeePointsAsignationDto> Employees { get; set; }
    }

    public class EmployeePointsAsignationDto
    {
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public int Points { get; set; }
        /// <summary>Result: true when the points were given to the employee's customer account.</summary>
        public bool Asigned { get; set; }
    }
}
