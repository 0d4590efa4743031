namespace VallaLio.Solution.LoyaltyApplication.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using VallaLio.Seed.NLayer.Data.EntityFramework;
    
    public sealed partial class InitialCreate : EfMigration, IMigrationMetadata
    {
    }
}
