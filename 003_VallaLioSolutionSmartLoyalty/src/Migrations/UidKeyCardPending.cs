/*
 * Makes the customer UID code and series columns of CardPendingAffiliate required and limits their
 * length; Down returns them to nullable strings with no length limit.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class UidKeyCardPending : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        public override void Up()
        {
            // This fails if any existing row holds NULL or a value longer than 50 characters, or
            // longer than 100 characters on the next line.
            AlterColumn("dbo.CardPendingAffiliate", "CustomerUidCode", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("dbo.CardPendingAffiliate", "CustomerUidSerie", c => c.String(nullable: false, maxLength: 100));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.CardPendingAffiliate", "CustomerUidSerie", c => c.String());
            AlterColumn("dbo.CardPendingAffiliate", "CustomerUidCode", c => c.String());
        }
    }
}
