/*
 * Exercises the region application service from the shared "Start" fixture: adding regions with
 * their location ids, filtered, sorted and paged queries, counts, lookups by location,
 * modification and the business-rule refusals. Each test starts from a fresh code from
 * StartFixture.NewCode, so its codes and names differ from any other data in the shared store.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Service.RegionContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    /// <summary>
    /// Tests in the "Start" collection share one StartFixture instance, and xUnit does not run them
    /// in parallel with each other.
    /// </summary>
    [Collection("Start")]
    public class RegionJobsTests
    {
        private readonly IRegionApplicationService _regions;

        public RegionJobsTests(StartFixture start)
        {
            _regions = start.Resolve<IRegionApplicationService>();
        }

        [Fact]
        public void AddQueryCountAndFindRegionsOfLocations()
        {
            // The tag prefixes both codes and names, and the test expects a Name filter on the tag
            // to match just these two regions.
            string tag = StartFixture.NewCode("R");
            var north = _regions.AddRegion(new RegionDto { Code = tag + "N", Name = tag + " North", LocationIds = new List<int> { 9001, 9002 } });
            var south = _regions.AddRegion(new RegionDto { Code = tag + "S", Name = tag + " South", LocationIds = new List<int> { 9003 } });

            var filter = new FilterInfo { Spec = "Name", Value = tag };
            // Sorting names in descending order puts "<tag> South" before "<tag> North", so
            // south's id comes first.
            var sorted = _regions.QueryRegion(0, 10, new[] { new SortInfo { Field = "Name", Direction = OrderDirection.Descending } }, filter);
            Assert.Equal(new[] { south.Id, north.Id }, sorted.Select(r => r.Id));
            // With only two matching regions, the arguments 1 and 1 are expected to return exactly
            // one row.
            Assert.Single(_regions.QueryRegion(1, 1, null, filter));
            Assert.Equal(2, _regions.CountRegion(filter));

            Assert.Equal(new[] { north.Id }, _regions.GetRegionByLocationId(new List<int> { 9002 }).Select(r => r.Id));
            Assert.Equal(south.Id, _regions.GetRegionLocationByLocationId(9003).Region.Id);

            // Assigning a new location list replaces the old one, so after the update 9003 no
            // longer maps to any region and the lookup returns null.
            south.Name = tag + " Far South";
            south.LocationIds = new List<int> { 9004 };
            _regions.ModifyRegion(south);
            Assert.Equal(tag + " Far South", _regions.GetRegion(south.Id).Name);
            Assert.Null(_regions.GetRegionLocationByLocationId(9003));
            Assert.Contains(_regions.QueryRegion(), r => r.Code == tag + "S");
        }

        [Fact]
        public void RefusesRepeatedCodeUnknownRegionAndLocationOfAnotherRegion()
        {
            string tag = StartFixture.NewCode("R");
            var first = _regions.AddRegion(new RegionDto { Code = tag, Name = "First", LocationIds = new List<int> { 9100 } });

            Assert.Equal("RegionCodeExists", Assert.Throws<BusinessRulesException>(() => _regions.AddRegion(new RegionDto { Code = tag })).Code);
            Assert.Equal("RegionNotExists", Assert.Throws<BusinessRulesException>(() => _regions.ModifyRegion(new RegionDto { Id = -1, Code = tag + "X" })).Code);
            // Location 9100 already belongs to the first region, so a second region claiming it is
            // refused.
            Assert.Equal("LocationInOtherRegion", Assert.Throws<BusinessRulesException>(
                () => _regions.AddRegion(new RegionDto { Code = tag + "2", LocationIds = new List<int> { 9100 } })).Code);
            // An id that no region has yields null rather than an exception.
            Assert.Null(_regions.GetRegion(first.Id + 1000));
        }
    }
}
