using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>A promotional code of a campaign: reserved by a document (UidCode, UidSerie) and used by the customer who got its benefit.</summary>
    public class CampaignPromotionalCode
    {
        public int Id { get; set; }
        public int CampaignId { get; set; }
        public virtual Campaign Campaign { get; set; }
        public string Code { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public DateTimeOffset? ReservedDate { get; set; }
        public Guid? CustomerId { get; set; }
    }
}
