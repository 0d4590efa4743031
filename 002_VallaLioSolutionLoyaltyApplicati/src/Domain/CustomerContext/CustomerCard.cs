using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>A card assigned to a customer; shares the card's key.</summary>
    public class CustomerCard
    {
        public Guid Id { get; set; }
        [Required]
        public virtual Card Card { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
