namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>A campaign that hands out promotional codes.</summary>
    public class Campaign
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
