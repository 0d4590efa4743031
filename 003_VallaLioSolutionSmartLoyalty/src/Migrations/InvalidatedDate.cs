/*
 * Renames SalePendingAffiliate.AnulatedDate to InvalidatedDate by adding the new column, copying
 * the values across and dropping the old one; Down undoes this with the same three steps.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class InvalidatedDate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.SalePendingAffiliate", "InvalidatedDate", c => c.DateTimeOffset(precision: 7));
            // Runs after the AddColumn and before the DropColumn, so each row's date reaches the
            // new column before the old one is removed.
            Sql("UPDATE SalePendingAffiliate SET InvalidatedDate = AnulatedDate;");
            DropColumn("dbo.SalePendingAffiliate", "AnulatedDate");
        }
        
        public override void Down()
        {
            AddColumn("dbo.SalePendingAffiliate", "AnulatedDate", c => c.DateTimeOffset(precision: 7));
            // Copy back before dropping InvalidatedDate, or existing dates are lost.
            Sql("UPDATE SalePendingAffiliate SET AnulatedDate = InvalidatedDate;");
            DropColumn("dbo.SalePendingAffiliate", "InvalidatedDate");
        }
    }
}
