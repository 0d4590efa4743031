/*
 * Entity for one node in the location tree. ParentLocationId and ParentLocation point up to the
 * parent, Locations holds the children, Attributes holds coded values, and Poi is stored with the
 * row.
 */
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Domain.LocationContext
{
    /// <summary>A location (country, state, city...) in a tree of locations.</summary>
    public class Location
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocationTypeCode { get; set; }
        /// <summary>
        /// Null for a top-level location; QueryChildrenLocation(null) returns those.
        /// </summary>
        public int? ParentLocationId { get; set; }
        public virtual Location ParentLocation { get; set; }
        public virtual ICollection<Location> Locations { get; set; }
        public virtual ICollection<LocationAttributeValue> Attributes { get; set; }
        public Poi Poi { get; set; }
    }
}
