namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A phone of a franchise group (the older model's table).</summary>
    public class FranchisePhone
    {
        public int Id { get; set; }
    }
}
