using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CardContext
{
    /// <summary>A card used at a point of sale by someone not yet affiliated; shares the card's key.</summary>
    public class CardPendingAffiliate
    {
        public Guid Id { get; set; }
        public virtual Card Card { get; set; }
        public Guid? CustomerCardId { get; set; }
        public virtual CustomerCard CustomerCard { get; set; }
        [Required]
        [StringLength(50)]
        public string CustomerUidCode { get; set; }
        [Required]
        [StringLength(100)]
        public string CustomerUidSerie { get; set; }
        public DateTimeOffset TokenDate { get; set; }
        public string CryptoTokenIdentity { get; set; }
        public int GiftPoints { get; set; }
    }
}
