/*
 * Entity for one phone number of a person, tied to the person through PersonId and to its
 * telephone company through TelcoId.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PersonContext
{
    /// <summary>A phone of a person.</summary>
    public class PersonPhone
    {
        public int Id { get; set; }
        public Guid PersonId { get; set; }
        public virtual Person Person { get; set; }
        public int TelcoId { get; set; }
        public virtual Telco Telco { get; set; }
        public string Number { get; set; }
    }
}
