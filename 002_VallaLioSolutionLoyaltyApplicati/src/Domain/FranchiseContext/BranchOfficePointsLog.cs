namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A movement of a branch office's points (the older model's table).</summary>
    public class BranchOfficePointsLog
    {
        public int Id { get; set; }
    }
}
