/*
 * Entity Framework migration that removes the Units column from dbo.Product and then recreates
 * indexes through the context helper; Down drops every index before restoring the column.
 */
namespace VallaLio.Solution.LoyaltyApplication.Migrations
{
    using System.Resources;
    using VallaLio.Solution.LoyaltyApplication.Data.Context.Helper;
    using VallaLio.Seed.NLayer.Data.EntityFramework;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed class RemoveProductUnit : EfMigration, IMigrationMetadata
    {
        /// <summary>
        /// Reads the embedded resources of this migration class, from which the Target model
        /// snapshot is returned.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveProductUnit));
        
        string IMigrationMetadata.Id
        {
            // Entity Framework tracks and orders applied migrations by this Id.
            get { return "201305091733207_RemoveProductUnit"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            DropColumn("dbo.Product", "Units");
            LoyaltyApplicationContextHelper.CreateIndexes(this, false);
        }
        
        public override void Down()
        {
            DropAllIndexesEx();
            // Restores Units as a non-nullable int.
            AddColumn("dbo.Product", "Units", c => c.Int(nullable: false));
        }
    }
}
