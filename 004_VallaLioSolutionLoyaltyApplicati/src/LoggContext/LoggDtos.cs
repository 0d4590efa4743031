using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.LoggContext
{
    /// <summary>An operation to log: who did it, its code and its detail (xml).</summary>
    public class LoggAddDto
    {
        public string UserName { get; set; }
        public string OperationCode { get; set; }
        public string OperationDetail { get; set; }
    }

    public class LoggDto
    {
        public int Id { get; set; }
        public DateTimeOffset OperationDate { get; set; }
        public string UserName { get; set; }
        public string OperationCode { get; set; }
        public string OperationDetail { get; set; }
    }
}
