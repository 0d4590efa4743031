using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.BaseDto
{
    /// <summary>
    /// A location of the tree country, state, city; ParentLocation carries a copy of each ancestor.
    /// </summary>
    public class LocationDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocationTypeCode { get; set; }
        public int? ParentLocationId { get; set; }
        public LocationDto ParentLocation { get; set; }
        public ICollection<AttributeValueDto> Attributes { get; set; }
        public PoiDto Poi { get; set; }
    }

    public class AttributeValueDto
    {
        public int Id { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The point of interest of a location: its centre (Lat, Lng) and the bounds of its area.
    /// </summary>
    public class PoiDto
    {
        public int Id { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }
    }
}
