using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>The secondary gift a customer won; shares its key with the customer.</summary>
    public class SecondaryGift
    {
        public Guid Id { get; set; }
        [Required]
        public virtual Customer Customer { get; set; }
        public DateTimeOffset GiftWonDate { get; set; }
    }
}
