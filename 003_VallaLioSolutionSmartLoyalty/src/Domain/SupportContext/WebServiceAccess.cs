/*
 * Written by RegisterWebServiceAccess, which stamps AccessDate with the local time at which the
 * call is logged.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.SupportContext
{
    /// <summary>One logged web-service call.</summary>
    public class WebServiceAccess
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string ClientIp { get; set; }
        public string Request { get; set; }
        public string HostName { get; set; }
        public DateTimeOffset AccessDate { get; set; }
    }
}
