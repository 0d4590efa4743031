using System;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.NLayer.Data.InMemory;
using VallaLio.Solution.LoyaltyApplication.Service;
using Xunit;

namespace VallaLio.Solution.LoyaltyApplication.Tests
{
    /// <summary>Configures the LoyaltyApplication start once; tests resolve services from its container.</summary>
    public class StartFixture
    {
        public StartFixture()
        {
            InMemoryDataContext.Clear(LoyaltyApplicationStart.ContextName);
            Container = LoyaltyApplicationStart.Configure();
        }

        public IDiContainer Container { get; private set; }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>A code unique in this test run.</summary>
        public static string NewCode(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    [CollectionDefinition("Start")]
    public class StartCollection : ICollectionFixture<StartFixture>
    {
    }
}
