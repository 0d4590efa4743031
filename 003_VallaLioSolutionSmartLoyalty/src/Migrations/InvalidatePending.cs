/*
 * Adds a nullable AnulatedDate timestamp with offset to SalePendingAffiliate, and Down drops it
 * again.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class InvalidatePending : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.SalePendingAffiliate", "AnulatedDate", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            // Dropping the column discards any dates stored in it.
            DropColumn("dbo.SalePendingAffiliate", "AnulatedDate");
        }
    }
}
