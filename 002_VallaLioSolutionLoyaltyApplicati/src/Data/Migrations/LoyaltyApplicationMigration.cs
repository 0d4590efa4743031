/// <summary>
/// Clase: LoyaltyApplicationMigration
/// Esta clase permite implementar migraciones de forma automatica
/// para el Framework 
/// </summary>

namespace VallaLio.Solution.LoyaltyApplication.Data.Migrations
{
    using System.Data.Entity;
    using System.Linq;
    using Seed.NLayer.Data.EntityFramework;
    using VallaLio.Solution.LoyaltyApplication.Data.Context;
    using VallaLio.Solution.LoyaltyApplication.Migrations;

    /// <summary>
    /// Migrates this context to the latest schema using the given Configuration.
    /// </summary>
    public class LoyaltyApplicationMigration : EfMigrateDatabaseToLatestVersion<LoyaltyApplicationContext, Configuration>
    {
        public override void Migrate()
        {
            // Opening a context and running a query makes the database initialize on first use.
            using (var ctx = new LoyaltyApplicationContext())
            {
                // Materializes every Location. The empty loop body does nothing with the rows
                // beyond the query itself.
                foreach (var item in ctx.Locations.ToList())
                {
                }
            }
        }
    }
}
