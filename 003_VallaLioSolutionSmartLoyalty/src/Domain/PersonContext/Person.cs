/*
 * Entity for a person, looked up by the pair UidCode and UidSerie, as GroupService does for
 * duplicates and points. The optional Customer and Staff links decide the person's roles.
 * GroupAdapter sets IsCustomer from Customer, and employee points go only to a person who has both
 * a customer and group staff.
 */
using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PersonContext
{
    /// <summary>A person, identified by document type and number (UidCode, UidSerie); customers and staff share its key.</summary>
    public class Person
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string GenderCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Null when the person has no address.
        /// </summary>
        public int? AddressId { get; set; }
        public virtual Address Address { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Staff Staff { get; set; }
        public virtual ICollection<PersonPhone> Phones { get; set; }
        public virtual ICollection<PersonChild> Children { get; set; }
        public virtual ICollection<PersonAttributeValue> Attributes { get; set; }
    }
}
