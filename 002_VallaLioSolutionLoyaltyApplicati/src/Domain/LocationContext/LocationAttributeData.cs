namespace VallaLio.Solution.LoyaltyApplication.Domain.LocationContext
{
    /// <summary>A coded attribute value of a location (phone area code, population...).</summary>
    public class LocationAttributeData
    {
        public int Id { get; set; }
        public int LocationId { get; set; }
        public virtual Location Location { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }
}
