using System;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.PersonContext
{
    /// <summary>Persons, found by id or by document (UidCode, UidSerie); null when none matches.</summary>
    public interface IPersonApplicationService
    {
        PersonDto GetPerson(Guid id);
        PersonDto GetPerson(string uidCode, string uidSerie);
        PersonDto ModifyPerson(PersonDto personInfo);
    }
}
