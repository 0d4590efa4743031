using System.Data.Entity.Migrations;
using VallaLio.Solution.SmartLoyalty.Data.Context;

namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    /// <summary>
    /// Migrations of SmartLoyaltyContext (SQL Server only): the schema changes only through the
    /// explicit migrations of this namespace, and the core data is seeded after each update.
    /// </summary>
    internal sealed class Configuration : DbMigrationsConfiguration<SmartLoyaltyContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(SmartLoyaltyContext context)
        {
            base.Seed(context);
            SmartLoyaltyContextCoreInitializer.Seed(context);
        }
    }
}
