using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Reflection;
using VallaLio.Solution.SmartLoyalty.Data.Context;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    public class ModelTests
    {
        /// <summary>EF builds the SmartLoyalty model (entities, keys, relationships, configurations) for SQL Server without a database.</summary>
        [Fact]
        public void SmartLoyaltyContextModelBuilds()
        {
            var builder = new DbModelBuilder();
            typeof(SmartLoyaltyContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new SmartLoyaltyContext(), new object[] { builder });
            foreach (var set in typeof(SmartLoyaltyContext).GetProperties())
                if (set.PropertyType.IsGenericType && set.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                    builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);

            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));

            // OperationLogg is migrated, so its configuration must be in the model too.
            Assert.Contains(model.ConceptualModel.EntityTypes, t => t.Name == "OperationLogg");
        }
    }
}
