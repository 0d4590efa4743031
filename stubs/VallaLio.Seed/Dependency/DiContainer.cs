// Stand-in for the maker's VallaLio.Seed framework: the dependency container, handed on to Unity.
// CreateDiContainer gives the one container that the program's start configured.
using System;
using Unity;

namespace VallaLio.Seed.Dependency
{
    public interface IDiContainer
    {
        T Resolve<T>();
        T Resolve<T>(string name);
        /// <summary>Registers a factory that builds a new T on every Resolve.</summary>
        void RegisterFactory<T>(Func<IDiContainer, T> factory, string name = null);
        void RegisterInstance<T>(T instance, string name = null);
    }

    public static class DiContainerFactory
    {
        private static readonly IDiContainer Container = new UnityDiContainer(new UnityContainer());

        public static IDiContainer CreateDiContainer()
        {
            return Container;
        }

        private class UnityDiContainer : IDiContainer
        {
            private readonly IUnityContainer _container;

            public UnityDiContainer(IUnityContainer container)
            {
                _container = container;
            }

            public T Resolve<T>() => _container.Resolve<T>();

            public T Resolve<T>(string name) => _container.Resolve<T>(name);

            public void RegisterFactory<T>(Func<IDiContainer, T> factory, string name = null)
            {
                _container.RegisterFactory<T>(name, c => factory(this));
            }

            public void RegisterInstance<T>(T instance, string name = null)
            {
                _container.RegisterInstance<T>(name, instance);
            }
        }
    }
}
