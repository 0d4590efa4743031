namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>A customer's points record (the older model's table; the balance is the sum of Customer.PointsLog).</summary>
    public class CustomerPoints
    {
        public int Id { get; set; }
    }
}
