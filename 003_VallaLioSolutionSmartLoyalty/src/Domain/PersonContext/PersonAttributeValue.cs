/*
 * Entity for one coded attribute value of a person, tied to it through PersonId; the value is kept
 * as a string.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.PersonContext
{
    /// <summary>A coded attribute value of a person.</summary>
    public class PersonAttributeValue
    {
        public int Id { get; set; }
        public Guid PersonId { get; set; }
        public virtual Person Person { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }
}
