/*
 * Plain record for a telephone company, holding an int Id with its Code, Name and Description
 * text.
 */
namespace VallaLio.Solution.SmartLoyalty.Service.BaseDto
{
    /// <summary>A telephone company.</summary>
    public class TelcoDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
