/// <summary>
/// Clase: LoyaltyApplicationContext
/// Esta clase permite encapsular las operaciones de persistencia sobre  
/// los objetos del dominio
/// </summary>

using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Seed.Helper;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain;
using VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CalendarContext;
using VallaLio.Solution.LoyaltyApplication.Domain.LoggContext;
using VallaLio.Solution.LoyaltyApplication.Domain.StaffContext;

namespace VallaLio.Solution.LoyaltyApplication.Data.Context
{
    /// <summary>
    /// Entity Framework 6 context for the loyalty domain, built on EfContextBase. Its DbSet
    /// properties expose the entity sets. OnModelCreating turns off two default conventions and
    /// registers the per-entity configurations from the EntityTypeConfiguration namespace.
    /// </summary>
    public class LoyaltyApplicationContext : EfContextBase
    {
        #region Atributos


        #endregion

        #region Propiedades
        /// <summary>
        /// By convention, table names follow the entity type, not these property names: with
        /// pluralizing off, Persons maps to a table called Person and GroupMarketingDivisions to
        /// GroupMarketingDivision.
        /// </summary>
        public System.Data.Entity.DbSet<GroupMarketingDivision> GroupMarketingDivisions { get; set; }
        public System.Data.Entity.DbSet<Person> Persons { get; set; }
        public System.Data.Entity.DbSet<PersonPhone> PersonPhones { get; set; }

        public System.Data.Entity.DbSet<LocationAttributeData> LocationAttributes { get; set; }
        /// <summary>
        /// This set is typed PersonAttributeData, so by convention its rows live in the
        /// PersonAttributeData table despite the Customer prefix in the property name.
        /// </summary>
        public System.Data.Entity.DbSet<PersonAttributeData> CustomerAttributes { get; set; }

        public System.Data.Entity.DbSet<BranchOffice> BranchOffices { get; set; }
        public System.Data.Entity.DbSet<FranchisePromotion> FranchisePromotions { get; set; }
        public System.Data.Entity.DbSet<FranchiseGroup> Franchises { get; set; }
        public System.Data.Entity.DbSet<FranchisePhone> FranchisePhones { get; set; }
        public System.Data.Entity.DbSet<FranchiseExchange> FranchiseExchanges { get; set; }


        public System.Data.Entity.DbSet<BranchOfficePhone> BranchOfficePhones { get; set; }
        public System.Data.Entity.DbSet<BranchOfficePointsLog> BranchOfficePointsLogs { get; set; }
        public System.Data.Entity.DbSet<BranchOfficePoints> BranchOfficePoints { get; set; }


        public System.Data.Entity.DbSet<Sale> Sales { get; set; }
        public System.Data.Entity.DbSet<SaleDetail> SaleDetails { get; set; }
        public System.Data.Entity.DbSet<SalePromotion> SalePromos { get; set; }

        public System.Data.Entity.DbSet<Squad> Squads { get; set; }

        public System.Data.Entity.DbSet<Customer> Customers { get; set; }
        public System.Data.Entity.DbSet<CustomerCard> CustomerCards { get; set; }
        /// <summary>
        /// Typed Exchange, so queries through CustomerExchanges read the Exchange table by
        /// convention.
        /// </summary>
        public System.Data.Entity.DbSet<Exchange> CustomerExchanges { get; set; }
        public System.Data.Entity.DbSet<CustomerPoints> CustomerPoints { get; set; }
        public System.Data.Entity.DbSet<CustomerPointsLog> CustomerPointsLogs { get; set; }
        public System.Data.Entity.DbSet<CustomerPromotion> CustomerPromotions { get; set; }

        /// <summary>
        /// ExchangeOptionCustomer and ExchangeOptionFranchise have no sets here; their
        /// configurations, registered in OnModelCreating, add them to the model.
        /// </summary>
        public System.Data.Entity.DbSet<ExchangeOption> ExchangeOptions { get; set; }



        public System.Data.Entity.DbSet<FranchiseStaff> FranchiseStaffs { get; set; }
        /// <summary>
        /// Staff has its own set and an explicit table mapping through StaffConfiguration, next to
        /// the FranchiseStaff and GroupStaff sets.
        /// </summary>
        public System.Data.Entity.DbSet<Staff> Staffs { get; set; }
        public System.Data.Entity.DbSet<GroupStaff> GroupStaffs { get; set; }


        /// <summary>
        /// Price on Promotion and UnitPrice on PromotionGroup are stored as money columns through
        /// their configurations.
        /// </summary>
        public System.Data.Entity.DbSet<Promotion> Promotions { get; set; }
        public System.Data.Entity.DbSet<PromotionDetail> PromotionDetails { get; set; }
        public System.Data.Entity.DbSet<PromotionGroup> PromotionGroups { get; set; }




        /// <summary>
        /// Location, and below it ProductGroup and Product, are self-referencing hierarchies set up
        /// by their configurations.
        /// </summary>
        public System.Data.Entity.DbSet<Location> Locations { get; set; }
        public System.Data.Entity.DbSet<Address> Addresses { get; set; }
        public System.Data.Entity.DbSet<Card> Cards { get; set; }
        public System.Data.Entity.DbSet<Telco> Telcos { get; set; }

        public System.Data.Entity.DbSet<ProductGroup> ProductGroups { get; set; }
        public System.Data.Entity.DbSet<Product> Products { get; set; }

        public System.Data.Entity.DbSet<Calendar> Calendars { get; set; }
        public System.Data.Entity.DbSet<OperationLogg> OperationLoggs { get; set; }




        #endregion



        #region Métodos


        /// <summary>
        /// EF6 calls this once per context type when the model is first built and caches the
        /// result, so edits here take effect only in a new process, and a changed model no longer
        /// matches the database until it is migrated.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // The base call comes first, so the convention removals and registrations below are
            // applied after whatever EfContextBase sets up.
            base.OnModelCreating(modelBuilder);

            // Without this line, EF6 would name the Customer table Customers; with it, the class
            // name is used as is.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>(); //No pluralizar tablas 
            // With this convention gone, required one-to-many relationships get no ON DELETE
            // CASCADE, so deleting a row that still has dependents fails with a foreign key error
            // unless the dependents are removed first.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.OneToManyCascadeDeleteConvention>(); //No eliminar en cascada

            // ProductGroup, Product, GroupStaff and Location get their optional parent links from
            // these configurations, and PromotionGroup and Promotion get their money columns.
            modelBuilder.Configurations.Add(new ProductGroupConfiguration());
            modelBuilder.Configurations.Add(new ProductConfiguration());
            modelBuilder.Configurations.Add(new PromotionGroupConfiguration());
            modelBuilder.Configurations.Add(new PromotionConfiguration());
            modelBuilder.Configurations.Add(new GroupStaffConfiguration());
            modelBuilder.Configurations.Add(new LocationConfiguration());

            modelBuilder.Configurations.Add(new ExchangeOptionCustomerConfiguration());
            modelBuilder.Configurations.Add(new ExchangeOptionFranchiseConfiguration());

            // These ToTable mappings repeat the class name, matching what the unpluralized
            // convention gives, so the table names would stay the class names even if pluralizing
            // were turned back on.
            modelBuilder.Configurations.Add(new CustomerConfiguration());
            modelBuilder.Configurations.Add(new CustomerCardConfiguration());
            modelBuilder.Configurations.Add(new StaffConfiguration());
            modelBuilder.Configurations.Add(new SaleConfiguration());
            modelBuilder.Configurations.Add(new OperationLoggConfiguration());

        }


        #endregion
    }

}
