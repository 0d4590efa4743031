using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>The customers and the pending cards registered on a day.</summary>
    public class Result036
    {
        public DateTime Date { get; set; }
        public int Customer { get; set; }
        public int PendingCard { get; set; }
    }
}
