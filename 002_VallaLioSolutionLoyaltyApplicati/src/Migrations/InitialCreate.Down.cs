/*
 * Tears down the initial loyalty database schema for Entity Framework migrations. The explicit
 * IMigrationMetadata members give the migrations runner this step's identifier and its stored
 * model snapshot. Down works in three passes over the same set of tables: first it removes
 * indexes, then foreign-key constraints, then the tables themselves. Only Target reads shared
 * state, the ResourceManager field, which loads the snapshot from resources embedded under the
 * InitialCreate type. Nothing here calls Down; the runner invokes it when the database is rolled
 * back past this step.
 */
namespace VallaLio.Solution.LoyaltyApplication.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using VallaLio.Seed.NLayer.Data.EntityFramework;
    using VallaLio.Solution.LoyaltyApplication;

    
    public sealed partial class InitialCreate : EfMigration, IMigrationMetadata
    {
        /// <summary>
        /// The three passes must stay in this order. A table cannot be dropped while a foreign key
        /// in another table still references it, so every constraint removal comes before the first
        /// DropTable. Adding a table to this step means adding it to each pass that applies.
        /// </summary>
        public override void Down()
        {
            // The index pass and the constraint pass pair up one for one, in the same order. Each
            // index here covers exactly the column of the foreign key at the same position below,
            // for example Staff Id here and Staff Id to Person in the next pass. The column array
            // must match the indexed columns exactly, or the drop fails.
            DropIndex("dbo.Staff", new[] { "Id" });
            DropIndex("dbo.Customer", new[] { "BranchOfficeId" });
            DropIndex("dbo.Customer", new[] { "CustomerPointsId" });
            // Names such as Enrolled_Id and Customer_Id are database column names, not model
            // property names. They must be spelled as they exist in the table.
            DropIndex("dbo.Customer", new[] { "Enrolled_Id" });
            DropIndex("dbo.Customer", new[] { "Id" });
            DropIndex("dbo.ExchangeOptionFranchise", new[] { "Id" });
            DropIndex("dbo.ExchangeOptionCustomer", new[] { "Id" });
            DropIndex("dbo.CustomerCard", new[] { "Customer_Id" });
            DropIndex("dbo.CustomerCard", new[] { "Id" });
            DropIndex("dbo.SalePromo", new[] { "PromotionId" });
            DropIndex("dbo.SaleDetail", new[] { "Sale_Id" });
            DropIndex("dbo.SaleDetail", new[] { "ProductId" });
            DropIndex("dbo.SaleDetail", new[] { "SalePromoId" });
            DropIndex("dbo.Squad", new[] { "BranchOfficeId" });
            DropIndex("dbo.Sale", new[] { "CustomerPointsLogId" });
            DropIndex("dbo.Sale", new[] { "CustomerCardId" });
            DropIndex("dbo.Sale", new[] { "Customer_Id" });
            DropIndex("dbo.Sale", new[] { "SquadId" });
            DropIndex("dbo.FranchiseStaff", new[] { "FranchiseId" });
            DropIndex("dbo.FranchiseStaff", new[] { "Staff_Id" });
            DropIndex("dbo.GroupStaff", new[] { "DependOfId" });
            DropIndex("dbo.GroupStaff", new[] { "Staff_Id" });
            DropIndex("dbo.BranchOfficePhone", new[] { "BranchOfficeId" });
            DropIndex("dbo.BranchOfficePhone", new[] { "TelcoId" });
            DropIndex("dbo.BranchOfficePoints", new[] { "LastLog_Id" });
            DropIndex("dbo.BranchOfficePointsLog", new[] { "BranchOfficeId" });
            DropIndex("dbo.FranchisePromotion", new[] { "BranchOfficeId" });
            DropIndex("dbo.FranchisePromotion", new[] { "PromotionId" });
            DropIndex("dbo.CustomerPoints", new[] { "CustomerPointsLogId" });
            DropIndex("dbo.PromotionDetail", new[] { "PromotionGroupId" });
            DropIndex("dbo.PromotionDetail", new[] { "ProductId" });
            DropIndex("dbo.PromotionGroup", new[] { "PromotionId" });
            DropIndex("dbo.CustomerPromotion", new[] { "Customer_Id" });
            DropIndex("dbo.CustomerPromotion", new[] { "PromotionId" });
            DropIndex("dbo.CustomerPointsLog", new[] { "Customer_Id" });
            DropIndex("dbo.CustomerExchange", new[] { "Customer_Id" });
            DropIndex("dbo.CustomerExchange", new[] { "ExchangeOptionCustomerId" });
            DropIndex("dbo.CustomerExchange", new[] { "CustomerCardId" });
            DropIndex("dbo.PersonAttributeData", new[] { "Person_Id" });
            DropIndex("dbo.PersonPhone", new[] { "Person_Id" });
            DropIndex("dbo.PersonPhone", new[] { "TelcoId" });
            DropIndex("dbo.Person", new[] { "AddressId" });
            DropIndex("dbo.LocationAttributeData", new[] { "LocationId" });
            DropIndex("dbo.Location", new[] { "ParentLocationId" });
            DropIndex("dbo.Address", new[] { "LocationId" });
            DropIndex("dbo.BranchOffice", new[] { "GroupStaffId" });
            DropIndex("dbo.BranchOffice", new[] { "GroupMarketingDivisionId" });
            DropIndex("dbo.BranchOffice", new[] { "BranchOfficePointsId" });
            DropIndex("dbo.BranchOffice", new[] { "AddressId" });
            DropIndex("dbo.BranchOffice", new[] { "Franchise_Id" });
            DropIndex("dbo.ProductGroup", new[] { "ParentProductGroupId" });
            DropIndex("dbo.Product", new[] { "ParentProductId" });
            DropIndex("dbo.Product", new[] { "ProductGroupId" });
            DropIndex("dbo.ExchangeOption", new[] { "ProductId" });
            DropIndex("dbo.FranchiseExchange", new[] { "ExchangeOptionFranchiseId" });
            DropIndex("dbo.FranchiseExchange", new[] { "Franchise_Id" });
            DropIndex("dbo.FranchisePhone", new[] { "Franchise_Id" });
            DropIndex("dbo.FranchisePhone", new[] { "TelcoId" });
            DropIndex("dbo.Franchise", new[] { "GroupMarketingDivision_Id" });
            DropIndex("dbo.Franchise", new[] { "AddressId" });
            DropIndex("dbo.Franchise", new[] { "GroupStaff_Id" });
            // Each constraint is identified by dependent table, dependent column and principal
            // table, with the schema prefix on both table names.
            DropForeignKey("dbo.Staff", "Id", "dbo.Person");
            DropForeignKey("dbo.Customer", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.Customer", "CustomerPointsId", "dbo.CustomerPoints");
            DropForeignKey("dbo.Customer", "Enrolled_Id", "dbo.Staff");
            // Staff, Customer, ExchangeOptionFranchise, ExchangeOptionCustomer and CustomerCard
            // use Id both as their own key and as a foreign key to Person, ExchangeOption or Card.
            // Each of their rows therefore extends a row in that principal table.
            DropForeignKey("dbo.Customer", "Id", "dbo.Person");
            DropForeignKey("dbo.ExchangeOptionFranchise", "Id", "dbo.ExchangeOption");
            DropForeignKey("dbo.ExchangeOptionCustomer", "Id", "dbo.ExchangeOption");
            DropForeignKey("dbo.CustomerCard", "Customer_Id", "dbo.Customer");
            DropForeignKey("dbo.CustomerCard", "Id", "dbo.Card");
            DropForeignKey("dbo.SalePromo", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.SaleDetail", "Sale_Id", "dbo.Sale");
            DropForeignKey("dbo.SaleDetail", "ProductId", "dbo.Product");
            DropForeignKey("dbo.SaleDetail", "SalePromoId", "dbo.SalePromo");
            DropForeignKey("dbo.Squad", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.Sale", "CustomerPointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.Sale", "CustomerCardId", "dbo.CustomerCard");
            DropForeignKey("dbo.Sale", "Customer_Id", "dbo.Customer");
            DropForeignKey("dbo.Sale", "SquadId", "dbo.Squad");
            DropForeignKey("dbo.FranchiseStaff", "FranchiseId", "dbo.Franchise");
            DropForeignKey("dbo.FranchiseStaff", "Staff_Id", "dbo.Staff");
            // GroupStaff references itself through DependOfId, as Location, ProductGroup and
            // Product do through their parent columns. Such a self-reference must still be dropped
            // before its own table can go.
            DropForeignKey("dbo.GroupStaff", "DependOfId", "dbo.GroupStaff");
            DropForeignKey("dbo.GroupStaff", "Staff_Id", "dbo.Staff");
            DropForeignKey("dbo.BranchOfficePhone", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.BranchOfficePhone", "TelcoId", "dbo.Telco");
            DropForeignKey("dbo.BranchOfficePoints", "LastLog_Id", "dbo.BranchOfficePointsLog");
            DropForeignKey("dbo.BranchOfficePointsLog", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.FranchisePromotion", "BranchOfficeId", "dbo.BranchOffice");
            DropForeignKey("dbo.FranchisePromotion", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.CustomerPoints", "CustomerPointsLogId", "dbo.CustomerPointsLog");
            DropForeignKey("dbo.PromotionDetail", "PromotionGroupId", "dbo.PromotionGroup");
            DropForeignKey("dbo.PromotionDetail", "ProductId", "dbo.Product");
            DropForeignKey("dbo.PromotionGroup", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.CustomerPromotion", "Customer_Id", "dbo.Customer");
            DropForeignKey("dbo.CustomerPromotion", "PromotionId", "dbo.Promotion");
            DropForeignKey("dbo.CustomerPointsLog", "Customer_Id", "dbo.Customer");
            DropForeignKey("dbo.CustomerExchange", "Customer_Id", "dbo.Customer");
            DropForeignKey("dbo.CustomerExchange", "ExchangeOptionCustomerId", "dbo.ExchangeOptionCustomer");
            DropForeignKey("dbo.CustomerExchange", "CustomerCardId", "dbo.CustomerCard");
            DropForeignKey("dbo.PersonAttributeData", "Person_Id", "dbo.Person");
            DropForeignKey("dbo.PersonPhone", "Person_Id", "dbo.Person");
            DropForeignKey("dbo.PersonPhone", "TelcoId", "dbo.Telco");
            DropForeignKey("dbo.Person", "AddressId", "dbo.Address");
            DropForeignKey("dbo.LocationAttributeData", "LocationId", "dbo.Location");
            DropForeignKey("dbo.Location", "ParentLocationId", "dbo.Location");
            DropForeignKey("dbo.Address", "LocationId", "dbo.Location");
            DropForeignKey("dbo.BranchOffice", "GroupStaffId", "dbo.GroupStaff");
            DropForeignKey("dbo.BranchOffice", "GroupMarketingDivisionId", "dbo.GroupMarketingDivision");
            DropForeignKey("dbo.BranchOffice", "BranchOfficePointsId", "dbo.BranchOfficePoints");
            DropForeignKey("dbo.BranchOffice", "AddressId", "dbo.Address");
            DropForeignKey("dbo.BranchOffice", "Franchise_Id", "dbo.Franchise");
            DropForeignKey("dbo.ProductGroup", "ParentProductGroupId", "dbo.ProductGroup");
            DropForeignKey("dbo.Product", "ParentProductId", "dbo.Product");
            DropForeignKey("dbo.Product", "ProductGroupId", "dbo.ProductGroup");
            DropForeignKey("dbo.ExchangeOption", "ProductId", "dbo.Product");
            DropForeignKey("dbo.FranchiseExchange", "ExchangeOptionFranchiseId", "dbo.ExchangeOptionFranchise");
            DropForeignKey("dbo.FranchiseExchange", "Franchise_Id", "dbo.Franchise");
            DropForeignKey("dbo.FranchisePhone", "Franchise_Id", "dbo.Franchise");
            DropForeignKey("dbo.FranchisePhone", "TelcoId", "dbo.Telco");
            DropForeignKey("dbo.Franchise", "GroupMarketingDivision_Id", "dbo.GroupMarketingDivision");
            DropForeignKey("dbo.Franchise", "AddressId", "dbo.Address");
            DropForeignKey("dbo.Franchise", "GroupStaff_Id", "dbo.GroupStaff");
            // Dependent tables are mostly listed before their principals, for example Staff before
            // Person and CustomerCard before Card. However, Promotion is dropped before
            // CustomerPromotion, which referenced it through PromotionId. That only succeeds
            // because the previous pass already removed that constraint.
            DropTable("dbo.Staff");
            DropTable("dbo.Customer");
            DropTable("dbo.ExchangeOptionFranchise");
            DropTable("dbo.ExchangeOptionCustomer");
            DropTable("dbo.CustomerCard");
            DropTable("dbo.SalePromo");
            DropTable("dbo.SaleDetail");
            DropTable("dbo.Squad");
            DropTable("dbo.Sale");
            DropTable("dbo.FranchiseStaff");
            DropTable("dbo.GroupStaff");
            DropTable("dbo.BranchOfficePhone");
            DropTable("dbo.BranchOfficePoints");
            DropTable("dbo.BranchOfficePointsLog");
            DropTable("dbo.FranchisePromotion");
            DropTable("dbo.CustomerPoints");
            DropTable("dbo.PromotionDetail");
            DropTable("dbo.PromotionGroup");
            DropTable("dbo.Promotion");
            DropTable("dbo.CustomerPromotion");
            DropTable("dbo.CustomerPointsLog");
            DropTable("dbo.Card");
            DropTable("dbo.CustomerExchange");
            DropTable("dbo.PersonAttributeData");
            DropTable("dbo.PersonPhone");
            // Person goes after Staff, Customer, PersonPhone and PersonAttributeData, all of which
            // pointed to it.
            DropTable("dbo.Person");
            DropTable("dbo.LocationAttributeData");
            DropTable("dbo.Location");
            DropTable("dbo.Address");
            DropTable("dbo.BranchOffice");
            DropTable("dbo.ProductGroup");
            DropTable("dbo.Product");
            DropTable("dbo.ExchangeOption");
            DropTable("dbo.FranchiseExchange");
            DropTable("dbo.Telco");
            DropTable("dbo.FranchisePhone");
            DropTable("dbo.Franchise");
            // GroupMarketingDivision is dropped last; both BranchOffice and Franchise referenced
            // it, and both tables are gone by this point.
            DropTable("dbo.GroupMarketingDivision");
        }
        
        /// <summary>
        /// These members are explicit interface implementations, so they are reached only through
        /// IMigrationMetadata and not through the class itself. Id is the key the migrations runner
        /// uses to order this step and to record it as applied in the migration history table.
        /// Changing the string makes an existing database treat this step as not yet applied.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201305072220044_InitialCreate"; }
        }
        
        /// <summary>
        /// No model snapshot is supplied for the state before this step, so the getter returns
        /// null.
        /// </summary>
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        /// <summary>
        /// Returns the resource named Target through the Resources field. This is the stored model
        /// that the runner compares against the current model when looking for pending changes. If
        /// the resource is missing, GetString returns null rather than throwing.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        /// <summary>
        /// The resource lookup is based on the full name of the InitialCreate type, so the embedded
        /// resource file must keep that name and namespace. As a field initializer, it runs when an
        /// instance is constructed, before any call to Target can reach it.
        /// </summary>
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(InitialCreate));
    }
}
