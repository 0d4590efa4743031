/*
 * Postal address with its street parts, floor, apartment, neighborhood, zip code and free-text
 * other city, tied through LocationId to a node of the location tree.
 */
namespace VallaLio.Solution.LoyaltyApplication.Domain.LocationContext
{
    /// <summary>A postal address in a location.</summary>
    public class Address
    {
        public int Id { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Floor { get; set; }
        public string Apartment { get; set; }
        public string Neighborhood { get; set; }
        public string OtherCity { get; set; }
        public string ZipCode { get; set; }
        public int LocationId { get; set; }
        public virtual Location Location { get; set; }
    }
}
