/*
 * Builds the dependency container for the SmartLoyalty service and returns it. It first picks the
 * data context from the connection string named by ContextName. It then registers one shared
 * user-management instance and sets a default for the DataDirectory setting. Finally it registers
 * a factory per application service. Each factory fills the service's properties from the
 * container it is handed, resolving the data context by ContextName and, for some services, the
 * user-management, customer or franchise service.
 */
using System;
using System.Configuration;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Data.InMemory;
using VallaLio.Solution.SmartLoyalty.Service.CallCenterProviderContext;
using VallaLio.Solution.SmartLoyalty.Service.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Service.ProductContext;
using VallaLio.Solution.SmartLoyalty.Service.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Service.RegionContext;
using VallaLio.Solution.SmartLoyalty.Service.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Service.GroupContext;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext;
using VallaLio.Solution.SmartLoyalty.Service.LocationContext;
using VallaLio.Solution.SmartLoyalty.Service.SupportContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext;

namespace VallaLio.Solution.SmartLoyalty.Service
{
    /// <summary>
    /// The start of SmartLoyalty: registers in the Seed container the data context named
    /// "SmartLoyaltyContext", the membership service and every application service with its
    /// dependency properties set. Callers then resolve the I*ApplicationService interfaces from
    /// DiContainerFactory.CreateDiContainer().
    /// </summary>
    public static class SmartLoyaltyStart
    {
        /// <summary>
        /// One name serves as the connection string key, the argument to InMemoryDataContext, and
        /// the registration name under which every factory resolves IDataContext. Changing it
        /// changes all three together.
        /// </summary>
        public const string ContextName = "SmartLoyaltyContext";

        public static IDiContainer Configure()
        {
            IDiContainer container = DiContainerFactory.CreateDiContainer();

            // The connection string of the context's name picks the database: SQL Server through
            // EF6, or InMemoryDataContext when its providerName asks for it.
            var connection = ConfigurationManager.ConnectionStrings[ContextName];
            // A missing connection string gives null and falls to the else branch, as does any
            // provider name other than the in-memory one. Only an exact match picks
            // InMemoryDataContext.
            if (connection != null && connection.ProviderName == InMemoryDataContext.ProviderName)
                container.RegisterFactory<IDataContext>(c => new InMemoryDataContext(ContextName), ContextName);
            else
            {
                // SmartLoyaltyMigration is the context's initializer: it applies the pending migrations on first use.
                System.Data.Entity.Database.SetInitializer(new Data.Migrations.SmartLoyaltyMigration());
                // Database.SetInitializer is global for the context type, so each call to
                // Configure replaces the initializer with a new migration instance.
                container.RegisterFactory<IDataContext>(c => new Data.Context.SmartLoyaltyContext(), ContextName);
            }

            // Registered as one instance rather than a factory, so every service that resolves it
            // receives the same object.
            container.RegisterInstance<IUserManagementApplicationService>(new UserManagementApplicationService());

            // The folder of the data files the services read (CommunicationData.xml): the host's, or the program's.
            if (AppDomain.CurrentDomain.GetData("DataDirectory") == null)
                AppDomain.CurrentDomain.SetData("DataDirectory", AppContext.BaseDirectory);

            container.RegisterFactory<IRegionApplicationService>(c => new RegionApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<ICustomerApplicationService>(c => new CustomerApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<ICallCenterProviderApplicationService>(c => new CallCenterProviderApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            container.RegisterFactory<IProductApplicationService>(c => new ProductApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IPromotionApplicationService>(c => new PromotionApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IExchangeOptionApplicationService>(c => new ExchangeOptionApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IFranchiseApplicationService>(c => new FranchiseApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            // GroupApplicationService resolves ICustomerApplicationService inside its factory, so
            // the customer registration above has to exist when a group service is resolved.
            container.RegisterFactory<IGroupApplicationService>(c => new GroupApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>(), CustomerSvc = c.Resolve<ICustomerApplicationService>() });

            container.RegisterFactory<ICampaignApplicationService>(c => new CampaignApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<IReportApplicationService>(c => new ReportApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });
            container.RegisterFactory<ILocationApplicationService>(c => new LocationApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            // Likewise resolves IFranchiseApplicationService for FranchiseAuthSvc, which relies on
            // the franchise registration made earlier.
            container.RegisterFactory<ISupportApplicationService>(c => new SupportApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>(), FranchiseAuthSvc = c.Resolve<IFranchiseApplicationService>() });
            container.RegisterFactory<ISaleProviderApplicationService>(c => new SaleProviderApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName), UserManagementSvc = c.Resolve<IUserManagementApplicationService>() });
            // Unlike the sale-provider service, this one receives only the data context and no
            // user-management service.
            container.RegisterFactory<ISaleManagementProviderApplicationService>(c => new SaleManagementProviderApplicationService { SmartLoyaltyCtx = c.Resolve<IDataContext>(ContextName) });

            return container;
        }
    }
}
