/*
 * Resolves the loyalty application's data context by its registered name, from a DI container the
 * factory creates on each call.
 */
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service
{
    public static class ServiceHelper
    {
        public static IDataContext CreateDataContext()
        {
            IDiContainer container = DiContainerFactory.CreateDiContainer();

            return container.Resolve<IDataContext>("LoyaltyApplicationContext");
        }
    }
}
