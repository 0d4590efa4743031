/*
 * Builds the container through SmartLoyaltyStart.Configure and resolves the region service. It
 * adds two regions, each with its own location ids, then prints the first page of regions and
 * looks up the region of location 3.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.RegionContext;

namespace SmartLoyalty.Example
{
    /// <summary>Does a front end's part: configures the start, calls services and prints what came back.</summary>
    public static class Program
    {
        public static void Main()
        {
            IDiContainer container = SmartLoyaltyStart.Configure();

            var regions = container.Resolve<IRegionApplicationService>();
            regions.AddRegion(new RegionDto { Code = "NOA", Name = "Noroeste", LocationIds = new List<int> { 1, 2 } });
            regions.AddRegion(new RegionDto { Code = "CEN", Name = "Centro", LocationIds = new List<int> { 3 } });
            Console.WriteLine("Regions by name:");
            // Asks for page 0, holding at most 10 regions, sorted by the Name field in ascending
            // order.
            foreach (var region in regions.QueryRegion(0, 10, new[] { new SortInfo { Field = "Name", Direction = OrderDirection.Ascending } }))
                Console.WriteLine("  {0} {1} {2} (locations {3})", region.Id, region.Code, region.Name, string.Join(", ", region.LocationIds));
            // Location 3 was given only to the CEN region above.
            Console.WriteLine("Region of location 3: {0}", regions.GetRegionLocationByLocationId(3).Region.Name);
        }
    }
}
