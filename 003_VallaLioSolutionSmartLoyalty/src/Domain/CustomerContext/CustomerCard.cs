using System;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A card assigned to a customer; shares the card's key.</summary>
    public class CustomerCard
    {
        public Guid Id { get; set; }
        public virtual Card Card { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
    }
}
