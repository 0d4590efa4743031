/*
 * Entity for one coded value of a location. LocationService.Assign updates the value for an
 * existing code instead of adding another.
 */
namespace VallaLio.Solution.SmartLoyalty.Domain.LocationContext
{
    /// <summary>A coded attribute value of a location.</summary>
    public class LocationAttributeValue
    {
        public int Id { get; set; }
        public int LocationId { get; set; }
        public virtual Location Location { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }
}
