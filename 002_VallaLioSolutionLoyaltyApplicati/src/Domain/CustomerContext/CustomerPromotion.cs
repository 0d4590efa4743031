namespace VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext
{
    /// <summary>A promotion given to a customer (the older model's table).</summary>
    public class CustomerPromotion
    {
        public int Id { get; set; }
    }
}
