using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A franchise group, which runs branch offices.</summary>
    public class FranchiseGroup
    {
        /// <summary>
        /// The key is generated on construction, so a new group has its Id before it is saved.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This is the user account that AddFranchiseGroup creates for the group.
        /// </summary>
        public Guid UserId { get; set; }
        public int? AddressId { get; set; }
        public virtual Address Address { get; set; }
        public virtual ICollection<BranchOffice> BranchOffices { get; set; }
        public virtual ICollection<FranchiseStaff> Staff { get; set; }
        public virtual ICollection<FranchiseGroupPhone> Phones { get; set; }
    }
}
