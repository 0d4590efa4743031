namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A promotion offered at a branch office (the older model's table).</summary>
    public class FranchisePromotion
    {
        public int Id { get; set; }
    }
}
