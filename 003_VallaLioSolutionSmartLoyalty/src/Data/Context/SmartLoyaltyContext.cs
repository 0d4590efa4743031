/*
 * Defines the Entity Framework Code First model of the SmartLoyalty database. Each DbSet property
 * puts an entity type in the model and gives a queryable, change-tracked set for it.
 * OnModelCreating runs when EF first builds the model. It keeps the base setup and switches off
 * pluralized table names and convention cascade deletes. It then adds the fluent configurations
 * that fix which end of each one-to-one or self-referencing link is the principal, and which
 * property is its foreign key. The seeding and index code in SmartLoyaltyContextCoreInitializer
 * and the SmartLoyaltyMigration type both work against this context.
 */
using System.Data.Entity;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration;
using VallaLio.Solution.SmartLoyalty.Domain.CalendarContext;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;
using VallaLio.Solution.SmartLoyalty.Domain.LocationContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SupportContext;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace VallaLio.Solution.SmartLoyalty.Data.Context
{
    /// <summary>
    /// Mapeamento das entidades para o contexto do Entity Framework (Code First)
    /// Banco SmartLoyalty
    /// </summary>
    class SmartLoyaltyContext : EfContextBase
    {
        /// <summary>
        /// Table names come from the entity class, not from these property names. With
        /// pluralization removed below, Card maps to a table called Card.
        /// </summary>
        public DbSet<Card> Card { get; set; }
        public DbSet<CardPendingAffiliate> CardPendingAffiliate { get; set; }
        public DbSet<Calendar> Calendar { get; set; }
        public DbSet<Customer> Customer { get; set; }
        public DbSet<CustomerCard> CustomerCard { get; set; }
        public DbSet<CustomerPointsLog> CustomerPointsLog { get; set; }
        public DbSet<CustomerNotification> CustomerNotification { get; set; }
        public DbSet<Exchange> Exchange { get; set; }
        public DbSet<ExchangeDetail> ExchangeDetail { get; set; }
        public DbSet<ExchangeExchangeOption> ExchangeExchangeOption { get; set; }
        public DbSet<ExchangeOption> ExchangeOption { get; set; }
        public DbSet<ExchangeOptionApplyFranchise> ExchangeOptionApplyFranchise { get; set; }
        public DbSet<ExchangeOptionDetail> ExchangeOptionDetail { get; set; }
        public DbSet<ExchangeOptionGroup> ExchangeOptionGroup { get; set; }
        public DbSet<BranchOffice> BranchOffice { get; set; }
        public DbSet<BranchOfficePhone> BranchOfficePhone { get; set; }
        public DbSet<BranchOfficePointsLog> BranchOfficePointsLog { get; set; }
        public DbSet<FranchiseGroup> FranchiseGroup { get; set; }
        public DbSet<FranchiseGroupPhone> FranchiseGroupPhone { get; set; }
        public DbSet<FranchiseStaff> FranchiseStaff { get; set; }
        public DbSet<ManualExchangeEnabled> ManualExchangeEnabled { get; set; }
        public DbSet<GroupMarketingDivision> GroupMarketingDivision { get; set; }
        public DbSet<Address> Address { get; set; }
        public DbSet<Location> Location { get; set; }
        public DbSet<LocationAttributeValue> LocationAttributeValue { get; set; }
        public DbSet<Person> Person { get; set; }
        public DbSet<PersonAttributeValue> PersonAttributeValue { get; set; }
        public DbSet<PersonPhone> PersonPhone { get; set; }
        public DbSet<PersonChild> PersonChild { get; set; }
        public DbSet<Telco> Telco { get; set; }
        public DbSet<Article> Article { get; set; }
        public DbSet<ProductGroup> ProductGroup { get; set; }
        public DbSet<Promotion> Promotion { get; set; }
        public DbSet<PromotionApplyCustomer> PromotionApplyCustomer { get; set; }
        public DbSet<PromotionApplyFranchise> PromotionApplyFranchise { get; set; }
        public DbSet<PromotionDetail> PromotionDetail { get; set; }
        public DbSet<PromotionGroup> PromotionGroup { get; set; }
        public DbSet<Sale> Sale { get; set; }        
        public DbSet<SaleDetail> SaleDetail { get; set; }
        public DbSet<SalePromotion> SalePromotion { get; set; }        
        public DbSet<SalePendingAffiliate> SalePendingAffiliate { get; set; }
        public DbSet<Staff> Staff { get; set; }
        public DbSet<Region> Region { get; set; }
        public DbSet<RegionLocation> RegionLocation { get; set; }
        public DbSet<CardPendingAffiliatePoints> CardPendingAffiliatePoints { get; set; }
        public DbSet<CustomerPendingAffiliate> CustomerPendingAffiliate { get; set; }
        public DbSet<CustomerUnsubscription> CustomerUnsubscription { get; set; }
        public DbSet<CustomerOutOfRange> CustomerOutOfRange { get; set; }
        public DbSet<CustomerAccountRecovery> CustomerAccountRecovery { get; set; }
        public DbSet<CustomerRecoveryCode> CustomerRecoveryCode { get; set; }
        public DbSet<Campaign> Campaign { get; set; }
        public DbSet<CampaignPromotionalCode> CampaignPromotionalCode { get; set; }
        public DbSet<Chance> Chance { get; set; }
        public DbSet<CustomerChance> CustomerChance { get; set; }
        public DbSet<CustomerPromotion> CustomerPromotion { get; set; }
        public DbSet<SecondaryGift> SecondaryGift { get; set; }
        public DbSet<Orphan> Orphan { get; set; }
        public DbSet<OrphanPatched> OrphanPatched { get; set; }
        public DbSet<WebServiceAuth> WebServiceAuth { get; set; }
        public DbSet<WebServiceAccess> WebServiceAccess { get; set; }


        /// <summary>
        /// EF calls this once per context type when it first builds the model, and then caches the
        /// model. A new relationship rule only takes effect if it is registered here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs the base class setup first, so the convention removals and registrations below
            // are applied on top of it.
            base.OnModelCreating(modelBuilder);

            // Keeps table names identical to class names; for example, Card stays Card instead of
            // becoming Cards, and Person does not become People.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Foreign keys no longer get cascade delete from this convention. Deleting a principal
            // row that dependents still reference is rejected by the database unless those
            // dependents are removed or re-pointed first.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            // Adding a configuration also puts its entity in the model. Product has no DbSet above
            // and reaches the model through ProductConfiguration and its relationships.
            modelBuilder.Configurations.Add(new ProductGroupConfiguration());
            modelBuilder.Configurations.Add(new ProductConfiguration());
            modelBuilder.Configurations.Add(new GroupStaffConfiguration());
            modelBuilder.Configurations.Add(new LocationConfiguration());

            // Customer, CustomerCard, CardPendingAffiliate, Staff and SalePendingAffiliate are
            // dependents in shared-key one-to-one links, so each one's primary key also serves as
            // the foreign key to its principal. Inserting one needs the principal row to exist
            // already, or to be saved in the same SaveChanges.
            modelBuilder.Configurations.Add(new CustomerConfiguration());
            modelBuilder.Configurations.Add(new CustomerCardConfiguration());

            modelBuilder.Configurations.Add(new CardPendingAffiliateConfiguration());
            modelBuilder.Configurations.Add(new StaffConfiguration());
            modelBuilder.Configurations.Add(new SalePendingAffiliateConfiguration());
            modelBuilder.Configurations.Add(new OperationLoggConfiguration());
        }

    }
}
