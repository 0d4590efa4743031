namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class InitialCreate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));
        
        public override void Up()
        {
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
        
        string IMigrationMetadata.Id
        {
            // EF orders migrations by this Id and records it in the migrations history table, so
            // changing it makes the migration look unapplied.
            get { return "201291402434074_InitialCreate"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            // The target model snapshot comes from this class's embedded resource, and EF compares
            // it with the current model to find pending changes.
            get { return Resources.GetString("Target"); }
        }
    }
}
