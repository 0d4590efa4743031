namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>An exchange of a franchise's points (the older model's table).</summary>
    public class FranchiseExchange
    {
        public int Id { get; set; }
    }
}
