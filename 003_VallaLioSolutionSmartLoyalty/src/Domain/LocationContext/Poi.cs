namespace VallaLio.Solution.SmartLoyalty.Domain.LocationContext
{
    /// <summary>
    /// The point of interest of a location (a complex type stored with it): its centre (Lat, Lng)
    /// and the bounds of its area.
    /// </summary>
    public class Poi
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }
    }
}
