/*
 * Looks up persons by Id or by document pair and updates a person's data and address from a DTO,
 * saving at once.
 */
using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PersonContext
{
    /// <summary>Persons, identified by their document (UidCode, UidSerie); customers and staff are persons.</summary>
    public class PersonService
    {
        private readonly IDataContext _context;

        public PersonService(IDataContext context)
        {
            _context = context;
        }

        public Person GetPerson(Guid id)
        {
            return _context.Query<Person>().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// Both parts must match, so the same UidSerie with another UidCode is a different person;
        /// null when none matches.
        /// </summary>
        public Person GetPerson(string uidCode, string uidSerie)
        {
            return _context.Query<Person>().FirstOrDefault(p => p.UidCode == uidCode && p.UidSerie == uidSerie);
        }

        /// <summary>Copies the person's data and address; null when no person has the id.</summary>
        public Person ModifyPerson(PersonDto personInfo)
        {
            // An unknown Id returns null instead of throwing a business exception as the other
            // services do.
            var person = GetPerson(personInfo.Id);
            if (person == null)
                return null;
            person.FirstName = personInfo.FirstName;
            person.LastName = personInfo.LastName;
            person.GenderCode = personInfo.GenderCode;
            person.BirthDate = personInfo.BirthDate;
            person.Email = personInfo.Email;
            // Unlike FranchiseService.ModifyPerson, this copies the document too, so it can change
            // the pair that identifies the person.
            person.UidCode = personInfo.UidCode;
            person.UidSerie = personInfo.UidSerie;
            // A null Address in the DTO leaves the current address as it is; a person with no
            // address gets a new one here.
            if (personInfo.Address != null)
            {
                var address = person.Address ?? (person.Address = new Address());
                address.Street = personInfo.Address.Street;
                address.StreetNumber = personInfo.Address.StreetNumber;
                address.Floor = personInfo.Address.Floor;
                address.Apartment = personInfo.Address.Apartment;
                address.Neighborhood = personInfo.Address.Neighborhood;
                address.OtherCity = personInfo.Address.OtherCity;
                address.ZipCode = personInfo.Address.ZipCode;
                address.LocationId = personInfo.Address.LocationId;
                // The Location is loaded by the same id, so the navigation agrees with LocationId.
                address.Location = _context.Query<Location>().FirstOrDefault(l => l.Id == personInfo.Address.LocationId);
            }
            _context.SaveChanges();
            return person;
        }
    }
}
