using System;

namespace VallaLio.Solution.SmartLoyalty.Service.BaseDto
{
    /// <summary>
    /// A person (customer, staff): identity document (UidCode, UidSerie) and contact data.
    /// </summary>
    public class PersonDto
    {
        public Guid Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
