using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.LoggContext
{
    /// <summary>A logged operation: who did what and when; its detail is xml.</summary>
    public class OperationLogg
    {
        public int Id { get; set; }
        public DateTimeOffset OperationDate { get; set; }
        public string UserName { get; set; }
        public string OperationCode { get; set; }
        public string OperationDetail { get; set; }
    }
}
