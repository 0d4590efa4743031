// Stand-in for the maker's membership module (user accounts, identity-document types, sign-in),
// which is a sign-in service outside this repository: a plain in-memory replacement that lets the
// loyalty code run. Accounts live as long as the process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.BaseDto;

namespace VallaLio.Business.Membership.Service.BaseDto
{
    public class UserDto
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; }
        /// <summary>Null until the user first signs in.</summary>
        public DateTimeOffset? LastLoginDate { get; set; }
    }

    /// <summary>An identity-document type (DNI, passport, ...).</summary>
    public class UidTypeDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}

namespace VallaLio.Business.Membership.Service.UserManagement
{
    public interface IUserManagementApplicationService
    {
        ICollection<UidTypeDto> QueryUidType();
        UserDto GetUser(Guid userId);
        UserDto AddUser(UserDto userInfo);
        UserDto ModifyUser(UserDto userInfo);
    }

    public class UserManagementApplicationService : IUserManagementApplicationService
    {
        private readonly ConcurrentDictionary<Guid, UserDto> _users = new ConcurrentDictionary<Guid, UserDto>();

        public ICollection<UidTypeDto> QueryUidType()
        {
            return new List<UidTypeDto>
            {
                new UidTypeDto { Code = "DNI", Name = "Documento Nacional de Identidad" },
                new UidTypeDto { Code = "LE", Name = "Libreta de Enrolamiento" },
                new UidTypeDto { Code = "LC", Name = "Libreta Cívica" },
                new UidTypeDto { Code = "PAS", Name = "Pasaporte" }
            };
        }

        public UserDto GetUser(Guid userId)
        {
            return _users.TryGetValue(userId, out var user) ? Copy(user) : null;
        }

        /// <summary>Creates the account; a user name already taken is refused.</summary>
        public UserDto AddUser(UserDto userInfo)
        {
            if (userInfo.UserName != null && _users.Values.Any(u => u.UserName == userInfo.UserName))
                throw new InvalidOperationException("User name already exists: " + userInfo.UserName);
            var user = Copy(userInfo);
            if (user.Id == Guid.Empty) user.Id = Guid.NewGuid();
            _users[user.Id] = user;
            return Copy(user);
        }

        public UserDto ModifyUser(UserDto userInfo)
        {
            if (!_users.ContainsKey(userInfo.Id))
                throw new InvalidOperationException("User does not exist: " + userInfo.Id);
            _users[userInfo.Id] = Copy(userInfo);
            return Copy(userInfo);
        }

        private static UserDto Copy(UserDto user) => new UserDto
        {
            Id = user.Id, UserName = user.UserName, Password = user.Password, Email = user.Email, IsActive = user.IsActive,
            LastLoginDate = user.LastLoginDate
        };
    }
}
