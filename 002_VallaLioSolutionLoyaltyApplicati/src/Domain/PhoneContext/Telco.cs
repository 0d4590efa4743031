namespace VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext
{
    /// <summary>A telephone company (code table, seeded from CodeConst.Telco).</summary>
    public class Telco
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
