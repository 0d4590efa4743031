using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.SupportContext
{
    /// <summary>The credentials of a web-service caller; Password is stored encoded.</summary>
    public class WebServiceAuth
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DateTimeOffset RegisterDate { get; set; }
    }
}
