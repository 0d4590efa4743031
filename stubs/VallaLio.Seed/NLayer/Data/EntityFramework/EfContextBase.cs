// Stand-in for the maker's VallaLio.Seed framework: the EF6 base of the solutions' contexts
// (the production path, SQL Server), and the index helpers that their initializers and migrations call.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.Helper;

namespace VallaLio.Seed.NLayer.Data.EntityFramework
{
    public interface IEfDataInitializations
    {
        /// <summary>Drops the indexes that CreateIndexEx made (named EXT_Index_...); EF's own indexes stay.</summary>
        void DropAllIndexesEx();
        void CreateIndexEx<T>(Expression<Func<T, object>> property, bool unique);
        void CreateIndexEx<T>(string[] columns, bool unique);
    }

    internal static class IndexSql
    {
        public const string Prefix = "EXT_Index_";

        public static string Name<T>(string[] columns) => Prefix + typeof(T).Name + "_" + string.Join("_", columns);

        public static string Create<T>(string[] columns, bool unique) =>
            string.Format("CREATE {0}INDEX [{1}] ON [dbo].[{2}] ({3})", unique ? "UNIQUE " : "", Name<T>(columns),
                typeof(T).Name, string.Join(", ", columns.Select(c => "[" + c + "]")));

        public const string DropAll =
            "DECLARE @sql nvarchar(max) = N''; " +
            "SELECT @sql = @sql + N'DROP INDEX [' + i.name + N'] ON [' + SCHEMA_NAME(t.schema_id) + N'].[' + t.name + N']; ' " +
            "FROM sys.indexes i JOIN sys.tables t ON i.object_id = t.object_id WHERE i.name LIKE N'" + Prefix + "%'; " +
            "EXEC sp_executesql @sql;";
    }

    /// <summary>
    /// A DbContext over the connection string named after the context type; it is the unit of work
    /// (IDataContext) of the domain services.
    /// </summary>
    public abstract class EfContextBase : DbContext, IDataContext, IEfDataInitializations
    {
        /// <summary>The connection string is the one named after the context type (EF's convention).</summary>
        protected EfContextBase()
        {
        }

        public IQueryable<T> Query<T>() where T : class => Set<T>();

        public void Add<T>(T entity) where T : class => Set<T>().Add(entity);

        public void Remove<T>(T entity) where T : class => Set<T>().Remove(entity);

        public void DropAllIndexesEx() => Database.ExecuteSqlCommand(IndexSql.DropAll);

        public void CreateIndexEx<T>(Expression<Func<T, object>> property, bool unique) =>
            CreateIndexEx<T>(new[] { MemberHelper.Name(property) }, unique);

        public void CreateIndexEx<T>(string[] columns, bool unique) =>
            Database.ExecuteSqlCommand(IndexSql.Create<T>(columns, unique));
    }

    /// <summary>A migration whose index helpers are queued as operations of the migration.</summary>
    public abstract class EfMigration : DbMigration, IEfDataInitializations
    {
        public void DropAllIndexesEx() => Sql(IndexSql.DropAll);

        public void CreateIndexEx<T>(Expression<Func<T, object>> property, bool unique) =>
            CreateIndexEx<T>(new[] { MemberHelper.Name(property) }, unique);

        public void CreateIndexEx<T>(string[] columns, bool unique) =>
            CreateIndex("dbo." + typeof(T).Name, columns, unique, IndexSql.Name<T>(columns));
    }

    /// <summary>Brings the database to the latest migration when the context is first used.</summary>
    public class EfMigrateDatabaseToLatestVersion<TContext, TConfiguration> : MigrateDatabaseToLatestVersion<TContext, TConfiguration>
        where TContext : DbContext
        where TConfiguration : DbMigrationsConfiguration<TContext>, new()
    {
        public EfMigrateDatabaseToLatestVersion()
        {
            Database.SetInitializer<TContext>(this);
        }

        public virtual void Migrate()
        {
            new DbMigrator(new TConfiguration()).Update();
        }
    }
}
