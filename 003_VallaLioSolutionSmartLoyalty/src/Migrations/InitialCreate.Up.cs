/*
 * Creates the Agreement table as part of the InitialCreate migration's Up step.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class InitialCreate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        public override void Up()
        {
            // The database generates Id as an identity key; Uid, Name, Description and Condition
            // are required, while IsActive, Code and PrefixCode accept null because they set no
            // nullable: false.
            CreateTable(
                "dbo.Agreement",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Uid = c.Guid(nullable: false),
                        Name = c.String(nullable: false),
                        Description = c.String(nullable: false),
                        Condition = c.String(nullable: false),
                        IsActive = c.Boolean(),
                        Code = c.String(),
                        PrefixCode = c.Int(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
