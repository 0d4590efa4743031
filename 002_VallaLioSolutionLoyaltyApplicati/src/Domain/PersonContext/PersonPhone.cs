/*
 * A phone number of a person, with its telephone company referenced through TelcoId and the Telco
 * navigation.
 */
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PersonContext
{
    /// <summary>A phone of a person.</summary>
    public class PersonPhone
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public int TelcoId { get; set; }
        public virtual Telco Telco { get; set; }
    }
}
