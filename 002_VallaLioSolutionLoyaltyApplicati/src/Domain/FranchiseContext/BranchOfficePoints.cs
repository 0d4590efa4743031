namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A branch office's points record (the older model's table).</summary>
    public class BranchOfficePoints
    {
        public int Id { get; set; }
    }
}
