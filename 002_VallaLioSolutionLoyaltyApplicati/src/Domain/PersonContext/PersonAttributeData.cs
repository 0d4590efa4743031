namespace VallaLio.Solution.LoyaltyApplication.Domain.PersonContext
{
    /// <summary>A coded attribute value of a person.</summary>
    public class PersonAttributeData
    {
        public int Id { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }
}
