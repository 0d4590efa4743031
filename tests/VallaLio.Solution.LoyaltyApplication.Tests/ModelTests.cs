using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Data.Context;
using Xunit;

namespace VallaLio.Solution.LoyaltyApplication.Tests
{
    public class ModelTests
    {
        /// <summary>EF builds the LoyaltyApplication model (entities, keys, relationships, configurations) for SQL Server without a database.</summary>
        [Fact]
        public void LoyaltyApplicationContextModelBuilds()
        {
            var builder = new DbModelBuilder();
            typeof(LoyaltyApplicationContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new LoyaltyApplicationContext(), new object[] { builder });
            foreach (var set in typeof(LoyaltyApplicationContext).GetProperties())
                if (set.PropertyType.IsGenericType && set.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                    builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);

            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));

            // The stored log entries, and customers through their configuration, are in the model.
            Assert.Contains(model.ConceptualModel.EntityTypes, t => t.Name == "OperationLogg");
            Assert.Contains(model.ConceptualModel.EntityTypes, t => t.Name == "Customer");
        }

        /// <summary>The seed finds the parents it wrote under the other code names, reads the names from DbString, and keeps city and state apart.</summary>
        [Fact]
        public void SeedLocationCodesMatch()
        {
            Assert.Same(CodeConst.LocationType.Country.Values.Argentina, CodeConst.Country.Argentina);
            Assert.Same(CodeConst.LocationType.State.Values.Cordoba, CodeConst.State.Cordoba);
            Assert.NotEqual(CodeConst.LocationType.State.Values.Cordoba.Code, CodeConst.LocationType.City.Values.Cordoba.Code);
            Assert.Equal("Argentina", CodeConst.Country.Argentina.Name);
            Assert.Equal("Cordoba", CodeConst.LocationType.City.Values.Cordoba.Name);
        }
    }
}
