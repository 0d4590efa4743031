using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>A movement of a customer's points (positive earned, negative spent).</summary>
    public class CustomerPointsLog
    {
        public int Id { get; set; }
        public Guid CustomerId { get; set; }
        public virtual Customer Customer { get; set; }
        public int Points { get; set; }
        public DateTimeOffset LogDate { get; set; }
    }
}
