/*
 * Holds a franchise group's identity data: code, name, document (UidCode and UidSerie), membership
 * user id and creation time, plus an optional address by AddressId and its phones. BranchOffice
 * rows point to it by FranchiseGroupId.
 */
using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext
{
    /// <summary>A franchise group, which runs branch offices (the older model's Franchise).</summary>
    public class FranchiseGroup
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public Guid UserId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public int? AddressId { get; set; }
        public virtual Address Address { get; set; }
        public virtual ICollection<FranchisePhone> Phones { get; set; }
    }
}
