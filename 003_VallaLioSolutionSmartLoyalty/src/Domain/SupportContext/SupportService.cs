using System;
using System.Configuration;
using System.Linq;
using VallaLio.Seed.Cryptography;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Domain.SupportContext
{
    /// <summary>
    /// Access of the web-service callers: their credentials and the log of their calls, kept in the
    /// data context.
    /// </summary>
    public class SupportService
    {
        /// <summary>The app setting that turns the access log on or off ("true"/"false").</summary>
        public const string EnabledLogWebServiceAccessKey = "EnabledLogWebServiceAccess";

        private readonly IDataContext _context;

        public SupportService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The first call with a user name registers it with its password (stored encoded); later
        /// calls are valid only with that password. An empty user name or password is not valid.
        /// </summary>
        public bool RegisterAndValidateWebServiceAuth(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            var encodedPassword = Crypto.Encode(password, 0);
            var auth = _context.Query<WebServiceAuth>().FirstOrDefault(a => a.UserName == userName);
            if (auth == null)
            {
                _context.Add(new WebServiceAuth
                {
                    UserName = userName,
                    Password = encodedPassword,
                    RegisterDate = DateTimeOffset.Now
                });
                _context.SaveChanges();
                return true;
            }
            return auth.Password == encodedPassword;
        }

        public void RegisterWebServiceAccess(string userName, string clientIp, string request, string hostName)
        {
            _context.Add(new WebServiceAccess
            {
                UserName = userName,
                ClientIp = clientIp,
                Request = request,
                HostName = hostName,
                AccessDate = DateTimeOffset.Now
            });
            _context.SaveChanges();
        }

        /// <summary>Whether the access log is on: the app setting, or defaultValue when it is not set.</summary>
        public bool EnabledLogWebServiceAccess(bool defaultValue)
        {
            bool enabled;
            return bool.TryParse(ConfigurationManager.AppSettings[EnabledLogWebServiceAccessKey], out enabled) ? enabled : defaultValue;
        }
    }
}
