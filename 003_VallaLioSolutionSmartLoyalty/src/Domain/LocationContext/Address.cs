namespace VallaLio.Solution.SmartLoyalty.Domain.LocationContext
{
    /// <summary>A postal address in a location.</summary>
    public class Address
    {
        public int Id { get; set; }
        public int LocationId { get; set; }
        public virtual Location Location { get; set; }
    }
}
