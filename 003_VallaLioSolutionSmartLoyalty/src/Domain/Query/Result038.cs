using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>The first and last customer-form dates of the programme.</summary>
    public class Result038
    {
        public DateTimeOffset? MinDateOfCustomerForm { get; set; }
        public DateTimeOffset? MaxDateOfCustomerForm { get; set; }
    }
}
