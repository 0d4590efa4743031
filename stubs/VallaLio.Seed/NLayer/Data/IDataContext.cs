// Stand-in for the maker's VallaLio.Seed framework: the unit-of-work seen by the domain services.
// Implemented by EfContextBase (SQL Server through EF6) and InMemoryDataContext (the database stand-in).
using System;
using System.Linq;

namespace VallaLio.Seed.NLayer.Data
{
    public interface IDataContext : IDisposable
    {
        /// <summary>All stored entities of type T (and of its subtypes).</summary>
        IQueryable<T> Query<T>() where T : class;

        /// <summary>Adds the entity, and the graph reachable from it, at the next SaveChanges.</summary>
        void Add<T>(T entity) where T : class;

        /// <summary>Removes the entity at the next SaveChanges.</summary>
        void Remove<T>(T entity) where T : class;

        int SaveChanges();
    }
}
