namespace VallaLio.Solution.LoyaltyApplication.Domain.GroupContext
{
    /// <summary>A marketing division of the group (seeded by the migrations Configuration).</summary>
    public class GroupMarketingDivision
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
