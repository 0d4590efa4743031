/*
 * Models a franchise group's branch office, keyed by a Guid created on construction. It carries a
 * code, its activation state, an optional marketing division, executive and address, and its
 * phones. FranchiseService keeps Code unique and moves offices between groups.
 */
using System;
using System.Collections.Generic;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A branch office of a franchise group.</summary>
    public class BranchOffice
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Code { get; set; }
        public string Name { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        /// <summary>
        /// Null while the office is active; FranchiseService sets it on deactivation, and on
        /// reactivation clears it and renews ActivatedDate.
        /// </summary>
        public DateTimeOffset? DeactivatedDate { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public virtual FranchiseGroup FranchiseGroup { get; set; }
        public int? GroupMarketingDivisionId { get; set; }
        public virtual GroupMarketingDivision GroupMarketingDivision { get; set; }
        public Guid? ExecutiveId { get; set; }
        public virtual GroupStaff Executive { get; set; }
        public int? AddressId { get; set; }
        public virtual Address Address { get; set; }
        public virtual ICollection<BranchOfficePhone> Phones { get; set; }
    }
}
