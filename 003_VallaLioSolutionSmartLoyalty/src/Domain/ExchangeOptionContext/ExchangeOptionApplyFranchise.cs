/*
 * Links one exchange option to one branch office by their keys, forming a many-to-many pair
 * between the two.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext
{
    /// <summary>A branch office where an exchange option applies.</summary>
    public class ExchangeOptionApplyFranchise
    {
        public int Id { get; set; }
        public int ExchangeOptionId { get; set; }
        public virtual ExchangeOption ExchangeOption { get; set; }
        /// <summary>
        /// A Guid, because BranchOffice.Id is a Guid.
        /// </summary>
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
    }
}
