namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A phone of a branch office (the older model's table).</summary>
    public class BranchOfficePhone
    {
        public int Id { get; set; }
    }
}
