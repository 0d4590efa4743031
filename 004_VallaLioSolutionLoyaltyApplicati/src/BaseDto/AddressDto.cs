namespace VallaLio.Solution.LoyaltyApplication.Service.BaseDto
{
    public class AddressDto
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
    }
}
