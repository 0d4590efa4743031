using System;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A phone of a franchise group.</summary>
    public class FranchiseGroupPhone
    {
        public int Id { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public virtual FranchiseGroup FranchiseGroup { get; set; }
        public int TelcoId { get; set; }
        public virtual Telco Telco { get; set; }
        /// <summary>
        /// The number is kept as text, so leading zeros and symbols are preserved.
        /// </summary>
        public string Number { get; set; }
    }
}
