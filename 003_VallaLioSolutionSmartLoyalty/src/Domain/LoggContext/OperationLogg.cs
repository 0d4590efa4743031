namespace VallaLio.Solution.SmartLoyalty.Domain.LoggContext
{
    /// <summary>A logged operation; its detail is xml.</summary>
    public class OperationLogg
    {
        public int Id { get; set; }
        public string OperationDetail { get; set; }
    }
}
