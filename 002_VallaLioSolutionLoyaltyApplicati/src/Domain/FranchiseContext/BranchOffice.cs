/*
 * Holds a branch office's code and name and the franchise group it belongs to, linked by
 * FranchiseGroupId and its navigation property.
 */
using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A branch office of a franchise group.</summary>
    public class BranchOffice
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public virtual FranchiseGroup FranchiseGroup { get; set; }
    }
}
