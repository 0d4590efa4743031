/*
 * Configure builds and fills one container. It reads one connection string entry and picks the
 * data context; on the SQL Server path it migrates the database before anything else is
 * registered. It then adds the membership service and one factory per application service. Each
 * factory lambda resolves the named context and the membership service when the lambda runs, not
 * when Configure runs, and hands them over through settable properties.
 */
using System.Configuration;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Data.InMemory;
using VallaLio.Solution.LoyaltyApplication.Data.Context;
using VallaLio.Solution.LoyaltyApplication.Service.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Service.SupportContext;
using VallaLio.Solution.LoyaltyApplication.Service.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Service.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Service.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Service.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Service.ReportContext;
using VallaLio.Solution.LoyaltyApplication.Service.SaleProviderContext;

namespace VallaLio.Solution.LoyaltyApplication.Service
{
    /// <summary>
    /// The start of LoyaltyApplication: registers in the Seed container the data context named
    /// "LoyaltyApplicationContext" (the name ServiceHelper resolves), the membership service and every
    /// application service with its dependency properties set. Callers then resolve the
    /// I*ApplicationService interfaces from DiContainerFactory.CreateDiContainer().
    /// </summary>
    public static class LoyaltyApplicationStart
    {
        /// <summary>
        /// Keys both the connectionStrings entry read in Configure and the named IDataContext
        /// registration that every factory resolves; with no entry of this name in the config, the
        /// SQL Server path is taken.
        /// </summary>
        public const string ContextName = "LoyaltyApplicationContext";

        public static IDiContainer Configure()
        {
            // Each call makes a new container, so on the SQL Server path calling Configure twice
            // also runs the migration twice.
            IDiContainer container = DiContainerFactory.CreateDiContainer();

            // The connection string of the context's name picks the database: the in-memory context
            // when its providerName asks for it, else SQL Server through the EF6 context.
            var connection = ConfigurationManager.ConnectionStrings[ContextName];
            // The providerName test is an exact, case-sensitive string match; a missing entry
            // (null) or any other provider falls through to SQL Server.
            if (connection != null && connection.ProviderName == InMemoryDataContext.ProviderName)
                container.RegisterFactory<IDataContext>(c => new InMemoryDataContext(ContextName), ContextName);
            else
            {
                // LoyaltyApplicationMigration is the context's initializer: Migrate() applies the pending migrations.
                new Data.Migrations.LoyaltyApplicationMigration().Migrate();
                // Reached only after Migrate returns, so a failing migration throws out of
                // Configure before any service is registered; the factory makes a new
                // LoyaltyApplicationContext each time it runs.
                container.RegisterFactory<IDataContext>(c => new LoyaltyApplicationContext(), ContextName);
            }

            // Registered as a ready instance rather than a factory, and resolved by the four
            // factories that set UserManagementSvc: support, customer, franchise and group.
            container.RegisterInstance<IUserManagementApplicationService>(new UserManagementApplicationService());

            // Dependencies are set by object initializers, not constructors, so a service that
            // starts using membership must also get UserManagementSvc set in its factory line
            // here.
            container.RegisterFactory<ISupportApplicationService>(c => new SupportApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<IPersonApplicationService>(c => new PersonApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<ICustomerApplicationService>(c => new CustomerApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<IFranchiseApplicationService>(c => new FranchiseApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<IGroupApplicationService>(c => new GroupApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<IProductApplicationService>(c => new ProductApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IPromotionApplicationService>(c => new PromotionApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IExchangeOptionApplicationService>(c => new ExchangeOptionApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IReportApplicationService>(c => new ReportApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<ISaleProviderApplicationService>(c => new SaleProviderApplicationService { LoyaltyApplicationCtx = c.Resolve<IDataContext>(ContextName) });

            return container;
        }
    }
}
