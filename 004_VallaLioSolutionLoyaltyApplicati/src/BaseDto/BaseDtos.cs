/*
 * Data-transfer shapes shared by the loyalty application's services, all plain settable
 * properties. A PersonDto nests its address and collections of phones, children and coded
 * attributes. LocationDto nests its parent location and its own attributes. PersonWithTypeDto
 * extends PersonDto with the customer and staff flags.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.BaseDto
{
    /// <summary>A location with its attributes and, when read, its chain of parents.</summary>
    public class LocationDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocationTypeCode { get; set; }
        public int? ParentLocationId { get; set; }
        public LocationDto ParentLocation { get; set; }
        /// <summary>
        /// Coded values keyed by AttributeCode, the same AttributeValueDto shape that PersonDto
        /// uses for its attributes.
        /// </summary>
        public ICollection<AttributeValueDto> Attributes { get; set; }
    }

    /// <summary>A coded attribute value of a location or a person.</summary>
    public class AttributeValueDto
    {
        public int Id { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A coded entry that PersonPhoneDto.TelcoId refers to by its Id.
    /// </summary>
    public class TelcoDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A person as the services exchange it. UidCode and UidSerie form the document pair that
    /// lookups such as GetCustomer(uidCode, uidSerie) match on.
    /// </summary>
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
        public AddressDto Address { get; set; }
        public ICollection<PersonPhoneDto> Phones { get; set; }
        public ICollection<PersonChildDto> Children { get; set; }
        public ICollection<AttributeValueDto> Attributes { get; set; }
    }

    /// <summary>A person, with whether it is a customer, staff, both or neither.</summary>
    public class PersonWithTypeDto : PersonDto
    {
        public bool IsCustomer { get; set; }
        public bool IsStaff { get; set; }
    }

    /// <summary>
    /// An address tied by LocationId to a LocationDto.
    /// </summary>
    public class AddressDto
    {
        public int Id { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Floor { get; set; }
        public string Apartment { get; set; }
        public string Neighborhood { get; set; }
        public string OtherCity { get; set; }
        public string ZipCode { get; set; }
        public int LocationId { get; set; }
    }

    /// <summary>
    /// A phone number and the TelcoDto it belongs to, named by TelcoId.
    /// </summary>
    public class PersonPhoneDto
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public int TelcoId { get; set; }
    }

    public class PersonChildDto
    {
        public int Id { get; set; }
    }
}
