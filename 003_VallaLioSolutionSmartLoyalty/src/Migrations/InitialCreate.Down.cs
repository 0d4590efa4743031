/*
 * Rolls the database back past its first migration by removing every schema object that migration
 * created. Down queues Entity Framework migration operations in three passes: foreign keys first,
 * then the indexes on the key columns, then the tables. Because no constraint is left by the time
 * tables go, the table drops can come in any order. The explicit IMigrationMetadata members give
 * Entity Framework this migration's id and, from the class's resources, the model it targets.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class InitialCreate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, IMigrationMetadata
    {
        /// <summary>
        /// Runs when the database is migrated to a point before this migration. Each call only adds
        /// an operation to a list that the migration's SQL generator turns into statements, so the
        /// order of calls is the order the statements run. Dropping a table that another table's
        /// foreign key still points to fails, which is why all constraints come first.
        /// </summary>
        public override void Down()
        {
            // Product.ParentProductId points back into Product itself, so this self-reference has
            // to go before the table can be dropped, just like a link to another table.
            DropForeignKey("dbo.Product", "ParentProductId", "dbo.Product");
            DropForeignKey("dbo.Product", "ProductGroupId", "dbo.ProductGroup");
            // Product's own key column also references Article, so a Product row shares its Id
            // with an Article row. The same pattern recurs below for Staff and Customer to Person,
            // GroupStaff to Staff, CustomerCard and CardPendingAffiliate to Card, and
            // SalePendingAffiliate to Sale.
            DropForeignKey("dbo.Product", "Id", "dbo.Article");
            DropForeignKey("dbo.BranchOfficePointsLog", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.BranchOfficePhone", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.BranchOfficePhone", "TelcoId", "dbo.Telco");
            // GroupStaff.Id references Staff and Staff.Id references Person, so these key links
            // form a chain from GroupStaff through Staff to Person.
            DropForeignKey("dbo.GroupStaff", "Id", "dbo.Staff");
            DropForeignKey("dbo.Staff", "Id", "dbo.Person");
            DropForeignKey("dbo.FranchiseStaff", "StaffId", "dbo.Staff");
            DropForeignKey("dbo.FranchiseStaff", "FranchiseGroupId", "dbo.FranchiseGroup");
            DropForeignKey("dbo.FranchiseGroupPhone", "FranchiseGroupId", "dbo.FranchiseGroup");
            DropForeignKey("dbo.FranchiseGroupPhone", "TelcoId", "dbo.Telco");
            DropForeignKey("dbo.BranchOffice", "FranchiseGroupId", "dbo.FranchiseGroup");
            DropForeignKey("dbo.FranchiseGroup", "AddressId", "dbo.Address");
            DropForeignKey("dbo.Customer", "RegisterById", "dbo.BranchOffice");
            DropForeignKey("dbo.PromotionApplyCustomer", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.PromotionApplyCustomer", "CustomerId", "dbo.Customer");
            DropForeignKey("dbo.Customer", "Id", "dbo.Person");
            DropForeignKey("dbo.PersonPhone", "PersonId", "dbo.Person");
            DropForeignKey("dbo.PersonPhone", "TelcoId", "dbo.Telco");
            DropForeignKey("dbo.PersonChild", "ParentId", "dbo.Person");
            DropForeignKey("dbo.PersonAttributeValue", "PersonId", "dbo.Person");
            DropForeignKey("dbo.Person", "AddressId", "dbo.Address");
            DropForeignKey("dbo.CustomerNotification", "CustomerId", "dbo.Customer");
            // Exchange holds two separate references into CustomerPointsLog, PointsLogId and
            // InvalidatedPointsLogId, and each constraint is dropped by its own column. Sale
            // repeats this pairing further down.
            DropForeignKey("dbo.Exchange", "PointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.Exchange", "InvalidatedPointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.ExchangeExchangeOption", "ExchangeOptionId", "dbo.ExchangeOption");
            DropForeignKey("dbo.ExchangeExchangeOption", "ExchangeId", "dbo.Exchange");
            DropForeignKey("dbo.ExchangeDetail", "ExchangeExchangeOptionId", "dbo.ExchangeExchangeOption");
            DropForeignKey("dbo.ExchangeDetail", "ExchangeId", "dbo.Exchange");
            DropForeignKey("dbo.ExchangeDetail", "ArticleId", "dbo.Article");
            DropForeignKey("dbo.Exchange", "CustomerCardId", "dbo.CustomerCard");
            DropForeignKey("dbo.Exchange", "CustomerId", "dbo.Customer");
            DropForeignKey("dbo.Exchange", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.Customer", "EnrolledId", "dbo.Staff");
            DropForeignKey("dbo.CustomerCard", "CustomerId", "dbo.Customer");
            DropForeignKey("dbo.CustomerCard", "Id", "dbo.Card");
            DropForeignKey("dbo.SalePendingAffiliate", "Id", "dbo.Sale");
            DropForeignKey("dbo.Sale", "PointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.Sale", "InvalidatedPointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.CustomerPointsLog", "CustomerId", "dbo.Customer");
            DropForeignKey("dbo.SalePromotion", "SaleId", "dbo.Sale");
            DropForeignKey("dbo.SalePromotion", "PromotionId", "dbo.Promotion");
            // This table has two foreign keys, one to Promotion and one to GroupMarketingDivision,
            // so it links those two tables. Its columns use an underscore form, unlike the plain
            // ...Id names elsewhere, and they must be named exactly as they exist in the database.
            DropForeignKey("dbo.GroupMarketingDivisionPromotion", "Promotion_Id", "dbo.Promotion");
            DropForeignKey("dbo.GroupMarketingDivisionPromotion", "GroupMarketingDivision_Id", "dbo.GroupMarketingDivision");
            DropForeignKey("dbo.ExchangeOptionGroupMarketingDivision", "GroupMarketingDivision_Id", "dbo.GroupMarketingDivision");
            DropForeignKey("dbo.ExchangeOptionGroupMarketingDivision", "ExchangeOption_Id", "dbo.ExchangeOption");
            DropForeignKey("dbo.ExchangeOptionGroup", "ExchangeOptionId", "dbo.ExchangeOption");
            DropForeignKey("dbo.ExchangeOptionDetail", "ExchangeOptionGroupId", "dbo.ExchangeOptionGroup");
            DropForeignKey("dbo.ExchangeOptionDetail", "ArticleId", "dbo.Article");
            DropForeignKey("dbo.ExchangeOptionApplyFranchise", "ExchangeOptionId", "dbo.ExchangeOption");
            DropForeignKey("dbo.ExchangeOptionApplyFranchise", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.BranchOffice", "GroupMarketingDivisionId", "dbo.GroupMarketingDivision");
            DropForeignKey("dbo.PromotionGroup", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.PromotionDetail", "PromotionGroupId", "dbo.PromotionGroup");
            DropForeignKey("dbo.PromotionDetail", "ArticleId", "dbo.Article");
            DropForeignKey("dbo.PromotionApplyFranchise", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.PromotionApplyFranchise", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.SaleDetail", "SalePromotionId", "dbo.SalePromotion");
            DropForeignKey("dbo.SaleDetail", "SaleId", "dbo.Sale");
            DropForeignKey("dbo.SaleDetail", "ArticleId", "dbo.Article");
            DropForeignKey("dbo.Sale", "CustomerCardId", "dbo.CustomerCard");
            DropForeignKey("dbo.Sale", "CustomerId", "dbo.Customer");
            DropForeignKey("dbo.Sale", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.SalePendingAffiliate", "CardPendingAffiliateId", "dbo.CardPendingAffiliate");
            DropForeignKey("dbo.CardPendingAffiliate", "CustomerCardId", "dbo.CustomerCard");
            DropForeignKey("dbo.CardPendingAffiliate", "Id", "dbo.Card");
            // GroupStaff.DependOfId refers to another GroupStaff row, a self-reference like the
            // ones on Product, ProductGroup and Location.
            DropForeignKey("dbo.GroupStaff", "DependOfId", "dbo.GroupStaff");
            DropForeignKey("dbo.BranchOffice", "ExecutiveId", "dbo.GroupStaff");
            DropForeignKey("dbo.BranchOffice", "AddressId", "dbo.Address");
            DropForeignKey("dbo.ProductGroup", "ParentProductGroupId", "dbo.ProductGroup");
            DropForeignKey("dbo.Address", "LocationId", "dbo.Location");
            // Location.ParentLocationId refers to another Location row, so locations can nest.
            DropForeignKey("dbo.Location", "ParentLocationId", "dbo.Location");
            DropForeignKey("dbo.LocationAttributeValue", "LocationId", "dbo.Location");
            // Once the constraints are gone, the indexes on the former key columns are removed.
            // Given only columns, DropIndex builds Entity Framework's default name, IX_ followed
            // by the column names joined with underscores, so this call targets IX_ParentProductId
            // on dbo.Product. An index created under another name would not match.
            DropIndex("dbo.Product", new[] { "ParentProductId" });
            DropIndex("dbo.Product", new[] { "ProductGroupId" });
            DropIndex("dbo.Product", new[] { "Id" });
            DropIndex("dbo.BranchOfficePointsLog", new[] { "BranchOfficeId" });
            DropIndex("dbo.BranchOfficePhone", new[] { "BranchOfficeId" });
            DropIndex("dbo.BranchOfficePhone", new[] { "TelcoId" });
            // Removes the index on the key column that links GroupStaff to Staff, matching the
            // constraint dropped earlier in the same order.
            DropIndex("dbo.GroupStaff", new[] { "Id" });
            DropIndex("dbo.Staff", new[] { "Id" });
            DropIndex("dbo.FranchiseStaff", new[] { "StaffId" });
            DropIndex("dbo.FranchiseStaff", new[] { "FranchiseGroupId" });
            DropIndex("dbo.FranchiseGroupPhone", new[] { "FranchiseGroupId" });
            DropIndex("dbo.FranchiseGroupPhone", new[] { "TelcoId" });
            DropIndex("dbo.BranchOffice", new[] { "FranchiseGroupId" });
            DropIndex("dbo.FranchiseGroup", new[] { "AddressId" });
            DropIndex("dbo.Customer", new[] { "RegisterById" });
            DropIndex("dbo.PromotionApplyCustomer", new[] { "PromotionId" });
            DropIndex("dbo.PromotionApplyCustomer", new[] { "CustomerId" });
            DropIndex("dbo.Customer", new[] { "Id" });
            DropIndex("dbo.PersonPhone", new[] { "PersonId" });
            DropIndex("dbo.PersonPhone", new[] { "TelcoId" });
            DropIndex("dbo.PersonChild", new[] { "ParentId" });
            DropIndex("dbo.PersonAttributeValue", new[] { "PersonId" });
            DropIndex("dbo.Person", new[] { "AddressId" });
            DropIndex("dbo.CustomerNotification", new[] { "CustomerId" });
            // Exchange loses one index for each of its five former foreign-key columns here and in
            // the lines after, in the same sequence as the constraints.
            DropIndex("dbo.Exchange", new[] { "PointsLogId" });
            DropIndex("dbo.Exchange", new[] { "InvalidatedPointsLogId" });
            DropIndex("dbo.ExchangeExchangeOption", new[] { "ExchangeOptionId" });
            DropIndex("dbo.ExchangeExchangeOption", new[] { "ExchangeId" });
            DropIndex("dbo.ExchangeDetail", new[] { "ExchangeExchangeOptionId" });
            DropIndex("dbo.ExchangeDetail", new[] { "ExchangeId" });
            DropIndex("dbo.ExchangeDetail", new[] { "ArticleId" });
            DropIndex("dbo.Exchange", new[] { "CustomerCardId" });
            DropIndex("dbo.Exchange", new[] { "CustomerId" });
            DropIndex("dbo.Exchange", new[] { "BranchOfficeId" });
            DropIndex("dbo.Customer", new[] { "EnrolledId" });
            DropIndex("dbo.CustomerCard", new[] { "CustomerId" });
            DropIndex("dbo.CustomerCard", new[] { "Id" });
            DropIndex("dbo.SalePendingAffiliate", new[] { "Id" });
            DropIndex("dbo.Sale", new[] { "PointsLogId" });
            DropIndex("dbo.Sale", new[] { "InvalidatedPointsLogId" });
            DropIndex("dbo.CustomerPointsLog", new[] { "CustomerId" });
            DropIndex("dbo.SalePromotion", new[] { "SaleId" });
            DropIndex("dbo.SalePromotion", new[] { "PromotionId" });
            // Indexes keyed by the underscore columns are named the same way, giving
            // IX_Promotion_Id and IX_GroupMarketingDivision_Id.
            DropIndex("dbo.GroupMarketingDivisionPromotion", new[] { "Promotion_Id" });
            DropIndex("dbo.GroupMarketingDivisionPromotion", new[] { "GroupMarketingDivision_Id" });
            DropIndex("dbo.ExchangeOptionGroupMarketingDivision", new[] { "GroupMarketingDivision_Id" });
            DropIndex("dbo.ExchangeOptionGroupMarketingDivision", new[] { "ExchangeOption_Id" });
            DropIndex("dbo.ExchangeOptionGroup", new[] { "ExchangeOptionId" });
            DropIndex("dbo.ExchangeOptionDetail", new[] { "ExchangeOptionGroupId" });
            DropIndex("dbo.ExchangeOptionDetail", new[] { "ArticleId" });
            DropIndex("dbo.ExchangeOptionApplyFranchise", new[] { "ExchangeOptionId" });
            DropIndex("dbo.ExchangeOptionApplyFranchise", new[] { "BranchOfficeId" });
            DropIndex("dbo.BranchOffice", new[] { "GroupMarketingDivisionId" });
            DropIndex("dbo.PromotionGroup", new[] { "PromotionId" });
            DropIndex("dbo.PromotionDetail", new[] { "PromotionGroupId" });
            DropIndex("dbo.PromotionDetail", new[] { "ArticleId" });
            DropIndex("dbo.PromotionApplyFranchise", new[] { "PromotionId" });
            DropIndex("dbo.PromotionApplyFranchise", new[] { "BranchOfficeId" });
            DropIndex("dbo.SaleDetail", new[] { "SalePromotionId" });
            DropIndex("dbo.SaleDetail", new[] { "SaleId" });
            DropIndex("dbo.SaleDetail", new[] { "ArticleId" });
            DropIndex("dbo.Sale", new[] { "CustomerCardId" });
            DropIndex("dbo.Sale", new[] { "CustomerId" });
            DropIndex("dbo.Sale", new[] { "BranchOfficeId" });
            DropIndex("dbo.SalePendingAffiliate", new[] { "CardPendingAffiliateId" });
            DropIndex("dbo.CardPendingAffiliate", new[] { "CustomerCardId" });
            DropIndex("dbo.CardPendingAffiliate", new[] { "Id" });
            // The index on the GroupStaff self-reference goes only after that constraint was
            // dropped in the first pass.
            DropIndex("dbo.GroupStaff", new[] { "DependOfId" });
            DropIndex("dbo.BranchOffice", new[] { "ExecutiveId" });
            DropIndex("dbo.BranchOffice", new[] { "AddressId" });
            DropIndex("dbo.ProductGroup", new[] { "ParentProductGroupId" });
            DropIndex("dbo.Address", new[] { "LocationId" });
            DropIndex("dbo.Location", new[] { "ParentLocationId" });
            DropIndex("dbo.LocationAttributeValue", new[] { "LocationId" });
            // With the constraints above removed, table drops no longer depend on reference order.
            // For example, Card is dropped before CustomerCard even though CustomerCard.Id used to
            // reference Card.
            DropTable("dbo.Product");
            DropTable("dbo.GroupMarketingDivisionPromotion");
            DropTable("dbo.ExchangeOptionGroupMarketingDivision");
            // OperationLogg and Calendar had no foreign key or index removed above, so they are
            // only dropped here. Their names must match the existing tables exactly, including the
            // doubled g.
            DropTable("dbo.OperationLogg");
            DropTable("dbo.Calendar");
            DropTable("dbo.BranchOfficePointsLog");
            DropTable("dbo.BranchOfficePhone");
            DropTable("dbo.FranchiseGroupPhone");
            DropTable("dbo.FranchiseGroup");
            DropTable("dbo.FranchiseStaff");
            DropTable("dbo.PromotionApplyCustomer");
            // Telco is dropped after its three referencing tables' constraints were removed, but
            // its position in this list has no effect on whether the drop succeeds.
            DropTable("dbo.Telco");
            DropTable("dbo.PersonPhone");
            DropTable("dbo.PersonChild");
            DropTable("dbo.PersonAttributeValue");
            // Person goes before Customer, Staff and GroupStaff, which shared their keys with it.
            // This works only because those key constraints were removed in the first pass.
            DropTable("dbo.Person");
            DropTable("dbo.CustomerNotification");
            DropTable("dbo.ExchangeExchangeOption");
            DropTable("dbo.ExchangeDetail");
            DropTable("dbo.Exchange");
            DropTable("dbo.CustomerPointsLog");
            DropTable("dbo.ExchangeOptionDetail");
            DropTable("dbo.ExchangeOptionGroup");
            DropTable("dbo.ExchangeOptionApplyFranchise");
            DropTable("dbo.ExchangeOption");
            DropTable("dbo.GroupMarketingDivision");
            DropTable("dbo.PromotionDetail");
            DropTable("dbo.PromotionGroup");
            DropTable("dbo.PromotionApplyFranchise");
            DropTable("dbo.Promotion");
            DropTable("dbo.SalePromotion");
            DropTable("dbo.SaleDetail");
            DropTable("dbo.Sale");
            DropTable("dbo.SalePendingAffiliate");
            DropTable("dbo.CardPendingAffiliate");
            DropTable("dbo.Card");
            DropTable("dbo.CustomerCard");
            DropTable("dbo.Customer");
            DropTable("dbo.Staff");
            DropTable("dbo.GroupStaff");
            DropTable("dbo.BranchOffice");
            DropTable("dbo.ProductGroup");
            DropTable("dbo.Article");
            DropTable("dbo.LocationAttributeValue");
            DropTable("dbo.Location");
            // Address is dropped last, after every table that referenced it through AddressId or
            // LocationId lost those constraints.
            DropTable("dbo.Address");
        }
        
        /// <summary>
        /// Looks up resources named after this class, which hold the serialized model read by
        /// Target. It is created once per migration instance and used only by that property.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));
        
        /// <summary>
        /// Entity Framework orders migrations by comparing these ids as strings, and when the
        /// migration is applied it records the id in the migrations history table. Changing this
        /// value would make an already applied database seem to lack this migration.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201311132315187_InitialCreate"; }
        }
        
        /// <summary>
        /// Returns null, so no source model snapshot comes with this migration.
        /// </summary>
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        /// <summary>
        /// Gives Entity Framework the stored model that applying this migration produces, which it
        /// uses as the baseline when comparing against the current code model. GetString returns
        /// null if the Target resource is missing from the class's resources.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
