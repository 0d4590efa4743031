namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>A squad of a branch office (the older model's table).</summary>
    public class Squad
    {
        public int Id { get; set; }
    }
}
