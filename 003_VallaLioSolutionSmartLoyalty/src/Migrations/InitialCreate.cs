namespace VallaLio.Solution.SmartLoyalty.Migrations {
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed partial class InitialCreate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata {
    }
}
