using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A person who asked to join but is outside the programme's range.</summary>
    public class CustomerOutOfRange
    {
        public int Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public DateTimeOffset RegisterDate { get; set; }
        public string Note { get; set; }
    }
}
