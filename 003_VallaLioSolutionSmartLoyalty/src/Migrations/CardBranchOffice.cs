/*
 * Links each card to a branch office. Up adds the column as nullable, fills it for existing rows,
 * then makes it required and adds an index and foreign key. Down removes these in reverse order.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class CardBranchOffice : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Card", "BranchOfficeId", c => c.Guid(nullable: true));
            // Gives every existing card the Id of one BranchOffice row, so the change to
            // non-nullable below can succeed; with no BranchOffice rows the subquery yields NULL
            // and that change fails while cards exist.
            Sql("UPDATE Card SET BranchOfficeId = (SELECT TOP 1 Id FROM BranchOffice);", false, null);
            AlterColumn("dbo.Card", "BranchOfficeId", c => c.Guid(nullable: false));
            CreateIndex("dbo.Card", "BranchOfficeId");
            AddForeignKey("dbo.Card", "BranchOfficeId", "dbo.BranchOffice", "Id");
        }
        
        public override void Down()
        {
            // The foreign key and the index go first, because the column can't be dropped while
            // they still refer to it.
            DropForeignKey("dbo.Card", "BranchOfficeId", "dbo.BranchOffice");
            DropIndex("dbo.Card", new[] { "BranchOfficeId" });
            DropColumn("dbo.Card", "BranchOfficeId");
        }
    }
}
