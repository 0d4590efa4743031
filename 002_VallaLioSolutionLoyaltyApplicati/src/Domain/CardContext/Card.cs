using System;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CardContext
{
    /// <summary>A loyalty card; assigned to a customer through CustomerCard, which shares its key.</summary>
    public class Card
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
        public virtual CustomerCard CustomerCard { get; set; }
    }
}
