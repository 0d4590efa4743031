namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext
{
    /// <summary>Anything that a sale, exchange or promotion can hold.</summary>
    public class Article
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
