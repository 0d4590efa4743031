using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>An account recovery code for a card and document; RecoveryCode is stored encoded (Crypto mode 0).</summary>
    public class CustomerRecoveryCode
    {
        public int Id { get; set; }
        public string CardNumber { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string RecoveryCode { get; set; }
        public DateTimeOffset GeneratedDate { get; set; }
        public Guid? BranchOfficeId { get; set; }
        public string UserCode { get; set; }
        public string UserName { get; set; }
    }
}
