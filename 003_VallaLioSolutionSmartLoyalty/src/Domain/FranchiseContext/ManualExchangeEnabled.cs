using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>Manual exchange enabled for a branch office until ValidToDate; DeactivatedDate set when it is disabled.</summary>
    public class ManualExchangeEnabled
    {
        public int Id { get; set; }
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public DateTimeOffset ValidToDate { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
    }
}
