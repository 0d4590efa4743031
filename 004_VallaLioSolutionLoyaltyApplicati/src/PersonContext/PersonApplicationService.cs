/*
 * Thin facade over PersonService that fetches a person by id or by uidCode and uidSerie, applies
 * modifications and returns PersonDto objects. Each call builds a new PersonService over the
 * shared data context and passes the entity through one adapter helper.
 */
using System;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.PersonContext
{
	internal class PersonApplicationService : IPersonApplicationService
	{
		public IDataContext LoyaltyApplicationCtx { get; set; }

		public PersonDto GetPerson(Guid id)
		{
			var service = new PersonService(LoyaltyApplicationCtx);
			return AdaptPersonToDto(service.GetPerson(id));
		}

		public PersonDto GetPerson(string uidCode, string uidSerie)
		{
			var service = new PersonService(LoyaltyApplicationCtx);
			return AdaptPersonToDto(service.GetPerson(uidCode,uidSerie));
		}

		public PersonDto ModifyPerson(PersonDto personInfo)
		{
			var service = new PersonService(LoyaltyApplicationCtx);
			return AdaptPersonToDto(service.ModifyPerson(personInfo));
		}

		private static PersonDto AdaptPersonToDto(VallaLio.Solution.LoyaltyApplication.Domain.PersonContext.Person person)
		{
			ITypeAdapter adapter = TypeAdapterFactory.CreateTypeAdapter();
			// A missing person yields null rather than an adapted empty DTO.
			return person != null ? adapter.Adapt<PersonDto>(person) : null;
		}
	}
}
