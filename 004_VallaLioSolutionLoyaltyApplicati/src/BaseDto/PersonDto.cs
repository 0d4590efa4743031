using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.BaseDto
{
    /// <summary>A person, identified by document type and number (UidCode, UidSerie).</summary>
    public class PersonDto
    {
        public Guid Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Email { get; set; }
    }
}
