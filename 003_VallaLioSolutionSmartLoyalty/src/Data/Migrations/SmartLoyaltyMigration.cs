/*
 * Closes the generic migrate-to-latest base over SmartLoyaltyContext and the migrations
 * Configuration, adding nothing of its own.
 */
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Solution.SmartLoyalty.Data.Context;
using VallaLio.Solution.SmartLoyalty.Migrations;

namespace VallaLio.Solution.SmartLoyalty.Data.Migrations
{
    class SmartLoyaltyMigration : EfMigrateDatabaseToLatestVersion<SmartLoyaltyContext, Configuration>
    {
    }
}
