/*
 * Maps a group staff entity to its DTO, taking the document, names and email from the linked
 * staff's person. A missing staff or person leaves those fields null instead of failing.
 * IsCustomer is true only when the person has a customer record.
 */
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Service.GroupContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.GroupContext
{
    public static class GroupAdapter
    {
        public static GroupStaffDto AdaptToGroupStaffDto(GroupStaff groupStaff)
        {
            if (groupStaff == null) return null;
            // Either link may be null, and these checks keep the mapping from throwing.
            Person person = groupStaff.Staff == null ? null : groupStaff.Staff.Person;
            return new GroupStaffDto
            {
                Id = groupStaff.Id,
                DependOfId = groupStaff.DependOfId,
                UserId = groupStaff.UserId,
                UidCode = person == null ? null : person.UidCode,
                UidSerie = person == null ? null : person.UidSerie,
                FirstName = person == null ? null : person.FirstName,
                LastName = person == null ? null : person.LastName,
                Email = person == null ? null : person.Email,
                IsCustomer = person != null && person.Customer != null
            };
        }
    }
}
