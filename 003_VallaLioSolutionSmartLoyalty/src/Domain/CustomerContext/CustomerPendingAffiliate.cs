using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>The data of a sign-up not yet tied to a card; in force for a number of days from ActivatedDate (UTC).</summary>
    public class CustomerPendingAffiliate
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
    }
}
