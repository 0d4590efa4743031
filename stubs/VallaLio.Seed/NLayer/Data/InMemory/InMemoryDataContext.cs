// Stand-in for the database (SQL Server through EF6), which no machine here has: an in-memory
// IDataContext. One store per context name is shared by every instance, like one database. What is
// added or removed is stored at SaveChanges; the graph reachable from an added entity is added with it;
// int Id keys are numbered and empty Guid keys are given there; one-to-one partners share their key;
// foreign-key ids (XId) and navigation properties (both ends) are kept in step; a stored entity's
// collections are never null (as EF loads them).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VallaLio.Seed.NLayer.Data.InMemory
{
    public class InMemoryDataContext : IDataContext
    {
        /// <summary>The providerName of a connection string that asks for this stand-in.</summary>
        public const string ProviderName = "VallaLio.Seed.InMemory";

        /// <summary>The stored entities, and each one's navigations and foreign-key ids as of the last save.</summary>
        private class Store : List<object>
        {
            public readonly Dictionary<object, object[]> Saved = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);
        }

        private static readonly ConcurrentDictionary<string, Store> Stores = new ConcurrentDictionary<string, Store>();

        private readonly Store _store;
        private readonly List<object> _added = new List<object>();
        private readonly List<object> _removed = new List<object>();

        public InMemoryDataContext(string name)
        {
            _store = Stores.GetOrAdd(name, n => new Store());
        }

        /// <summary>Empties the store of the name (a new, empty database).</summary>
        public static void Clear(string name)
        {
            var store = Stores.GetOrAdd(name, n => new Store());
            lock (store)
            {
                store.Clear();
                store.Saved.Clear();
            }
        }

        public IQueryable<T> Query<T>() where T : class
        {
            // Every instance with the same name shares the same stored objects. So a change made
            // to an entity read here is seen by other contexts before any SaveChanges. EF6, by
            // contrast, gives each context its own tracked instances.
            lock (_store) return _store.OfType<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// In this stub, Add only queues the entity until SaveChanges. EF6's DbSet.Add starts
        /// tracking the entity, and its untracked reachable entities, as Added at once.
        /// </summary>
        public void Add<T>(T entity) where T : class => _added.Add(entity);

        /// <summary>
        /// This stub queues any object, and one that is not in the store is just skipped at
        /// SaveChanges. EF6's Remove throws InvalidOperationException for an entity that the
        /// context does not track.
        /// </summary>
        public void Remove<T>(T entity) where T : class => _removed.Add(entity);

        /// <summary>
        /// This stub does no validation, uses no transaction and checks no foreign keys or unique
        /// indexes. EF6 validates entities before saving, and SQL Server refuses rows that break
        /// its constraints. The count returned covers only added and removed entities, while EF6
        /// also counts modified ones.
        /// </summary>
        public int SaveChanges()
        {
            lock (_store)
            {
                int changes = 0;
                foreach (var entity in _removed.Distinct())
                {
                    if (_store.Remove(entity)) changes++;
                    _store.Saved.Remove(entity);
                    // References to a removed entity are only nulled here, and its dependents stay
                    // stored. EF6 over SQL Server deletes required dependents by cascade.
                    foreach (var other in _store) Detach(other, entity);
                }
                var known = new HashSet<object>(_store, ReferenceEqualityComparer.Instance);
                var pending = new Stack<object>(_added.Concat(_store));
                while (pending.Count > 0)
                {
                    var entity = pending.Pop();
                    if (!known.Contains(entity))
                    {
                        known.Add(entity);
                        _store.Add(entity);
                        changes++;
                    }
                    foreach (var next in Neighbours(entity))
                        if (!known.Contains(next)) pending.Push(next);
                }
                _added.Clear();
                _removed.Clear();

                foreach (var entity in _store.ToList()) ApplyReferenceChanges(entity);
                foreach (var entity in _store.ToList()) LinkInverses(entity);
                foreach (var entity in _store.ToList()) AssignKey(entity);
                foreach (var entity in _store.ToList()) SyncForeignKeys(entity);
                foreach (var entity in _store.ToList()) LinkInverses(entity);
                foreach (var entity in _store) _store.Saved[entity] = ReferenceState(entity);
                return changes;
            }
        }

        /// <summary>
        /// Empty here, so the context keeps working after Dispose. A disposed EF6 DbContext throws
        /// on any further use.
        /// </summary>
        public void Dispose()
        {
        }

        #region Model by convention
        private static bool IsEntity(Type type) =>
            type != null && type.IsClass && type != typeof(string) && !type.Namespace.StartsWith("System")
            && type.GetProperty("Id") != null;

        private static Type ElementOf(Type type)
        {
            if (type == typeof(string) || !type.IsGenericType) return null;
            var arg = type.GetGenericArguments();
            return arg.Length == 1 && typeof(IEnumerable).IsAssignableFrom(type) && IsEntity(arg[0]) ? arg[0] : null;
        }

        private static IEnumerable<PropertyInfo> References(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsEntity(p.PropertyType));

        private static IEnumerable<PropertyInfo> Collections(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && ElementOf(p.PropertyType) != null);

        private static IEnumerable<object> Neighbours(object entity)
        {
            var type = entity.GetType();
            foreach (var p in References(type))
            {
                var value = p.GetValue(entity);
                if (value != null) yield return value;
            }
            foreach (var p in Collections(type))
                if (p.GetValue(entity) is IEnumerable items)
                    foreach (var item in items.Cast<object>().ToList())
                        if (item != null) yield return item;
        }

        private static Type RootOf(Type type)
        {
            while (IsEntity(type.BaseType)) type = type.BaseType;
            return type;
        }

        private static object KeyOf(object entity) => entity.GetType().GetProperty("Id").GetValue(entity);

        private static bool IsDefault(object key) =>
            key == null || (key is int i && i == 0) || (key is long l && l == 0) || (key is Guid g && g == Guid.Empty);

        /// <summary>The reference on 'other' that points back to 'owner' (one-to-one), if exactly one fits.</summary>
        private static PropertyInfo BackReference(Type owner, Type other, PropertyInfo except = null) =>
            Single(References(other).Where(p => p != except && p.CanWrite && p.PropertyType.IsAssignableFrom(owner)));

        private static PropertyInfo BackCollection(Type owner, Type other) =>
            Single(Collections(other).Where(p => ElementOf(p.PropertyType).IsAssignableFrom(owner)));

        private static PropertyInfo Single(IEnumerable<PropertyInfo> candidates)
        {
            var list = candidates.ToList();
            return list.Count == 1 ? list[0] : null;
        }
        #endregion

        /// <summary>The collection, made empty where it is null (as EF loads a stored entity's collections).</summary>
        private static object CollectionOf(object owner, PropertyInfo collection)
        {
            var items = collection.GetValue(owner);
            if (items == null && collection.CanWrite)
            {
                var element = ElementOf(collection.PropertyType);
                var listType = typeof(List<>).MakeGenericType(element);
                if (!collection.PropertyType.IsAssignableFrom(listType))
                    listType = typeof(HashSet<>).MakeGenericType(element);
                items = Activator.CreateInstance(listType);
                collection.SetValue(owner, items);
            }
            return items;
        }

        private static void AddTo(object owner, PropertyInfo collection, object item)
        {
            var items = CollectionOf(owner, collection);
            if (items == null) return;
            if (!((IEnumerable)items).Cast<object>().Any(x => ReferenceEquals(x, item)))
                items.GetType().GetMethod("Add").Invoke(items, new[] { item });
        }

        private static void LinkInverses(object entity)
        {
            var type = entity.GetType();
            foreach (var p in Collections(type)) CollectionOf(entity, p);
            foreach (var p in References(type))
            {
                var target = p.GetValue(entity);
                if (target == null) continue;
                var back = BackCollection(type, target.GetType());
                if (back != null) { AddTo(target, back, entity); continue; }
                var backRef = BackReference(type, target.GetType(), target.GetType() == type ? p : null);
                if (backRef != null && backRef.GetValue(target) == null && BackReference(target.GetType(), type) == p)
                    backRef.SetValue(target, entity);
            }
            foreach (var p in Collections(type))
            {
                if (!(p.GetValue(entity) is IEnumerable items)) continue;
                foreach (var item in items.Cast<object>().ToList())
                {
                    if (item == null) continue;
                    var back = BackReference(type, item.GetType());
                    if (back != null && back.GetValue(item) == null && BackCollection(item.GetType(), type) == p)
                        back.SetValue(item, entity);
                }
            }
        }

        private void AssignKey(object entity)
        {
            var idProperty = entity.GetType().GetProperty("Id");
            if (!IsDefault(idProperty.GetValue(entity)) || !idProperty.CanWrite) return;
            // One-to-one partners (and theirs) share one key (shared primary key): one that already has
            // its key gives it; else the first of them stored gets a new key, as the principal.
            var partners = new List<object> { entity };
            for (int i = 0; i < partners.Count; i++)
                foreach (var p in References(partners[i].GetType()).Where(r => r.CanWrite))
                {
                    var partner = p.GetValue(partners[i]);
                    if (partner == null || partner.GetType() == partners[i].GetType() || partners.Contains(partner)) continue;
                    if (partner.GetType().GetProperty("Id").PropertyType != idProperty.PropertyType) continue;
                    if (BackReference(partners[i].GetType(), partner.GetType()) != null) partners.Add(partner);
                }
            var keyed = partners.FirstOrDefault(x => !IsDefault(KeyOf(x)));
            if (keyed != null)
            {
                idProperty.SetValue(entity, KeyOf(keyed));
                return;
            }
            if (idProperty.PropertyType == typeof(Guid))
                idProperty.SetValue(entity, Guid.NewGuid());
            else if (idProperty.PropertyType == typeof(int) || idProperty.PropertyType == typeof(long))
            {
                var root = RootOf(entity.GetType());
                // The next int or long key is the highest stored key of the root type plus one.
                // For example, with keys 1, 2 and 3, removing 3 makes the next entity get 3 again.
                // A SQL Server identity column does not reuse the number and would give 4.
                long max = _store.Where(e => root.IsInstanceOfType(e)).Select(e => Convert.ToInt64(KeyOf(e))).DefaultIfEmpty(0).Max();
                idProperty.SetValue(entity, Convert.ChangeType(max + 1, idProperty.PropertyType));
            }
        }

        private static object[] ReferenceState(object entity) =>
            References(entity.GetType()).SelectMany(nav => new[] { nav.GetValue(entity), entity.GetType().GetProperty(nav.Name + "Id")?.GetValue(entity) }).ToArray();

        /// <summary>
        /// As EF's change detection does since the last save: a foreign-key id changed under an unchanged
        /// navigation moves the navigation, a navigation set to null clears an optional foreign-key id,
        /// and an entity whose navigation changed leaves the old parent's collection.
        /// </summary>
        private void ApplyReferenceChanges(object entity)
        {
            if (!_store.Saved.TryGetValue(entity, out var saved)) return;
            var type = entity.GetType();
            int i = 0;
            foreach (var nav in References(type))
            {
                object oldTarget = saved[i++], oldKey = saved[i++];
                var target = nav.GetValue(entity);
                var fk = type.GetProperty(nav.Name + "Id");
                if (ReferenceEquals(target, oldTarget) && fk != null && nav.CanWrite && !Equals(fk.GetValue(entity), oldKey))
                {
                    var key = fk.GetValue(entity);
                    target = IsDefault(key) ? null : _store.FirstOrDefault(e => nav.PropertyType.IsInstanceOfType(e) && Equals(KeyOf(e), key));
                    nav.SetValue(entity, target);
                }
                else if (target == null && oldTarget != null && fk != null && fk.CanWrite && Nullable.GetUnderlyingType(fk.PropertyType) != null)
                    fk.SetValue(entity, null);
                var back = oldTarget == null || ReferenceEquals(target, oldTarget) ? null : BackCollection(type, oldTarget.GetType());
                var items = back == null ? null : back.GetValue(oldTarget);
                if (items != null)
                    items.GetType().GetMethod("Remove")?.Invoke(items, new[] { entity });
            }
        }

        private void SyncForeignKeys(object entity)
        {
            var type = entity.GetType();
            foreach (var nav in References(type))
            {
                var fk = type.GetProperty(nav.Name + "Id");
                if (fk == null || !fk.CanWrite) continue;
                var target = nav.GetValue(entity);
                if (target != null)
                {
                    fk.SetValue(entity, KeyOf(target));
                }
                else
                {
                    var key = fk.GetValue(entity);
                    if (IsDefault(key) || !nav.CanWrite) continue;
                    var found = _store.FirstOrDefault(e => nav.PropertyType.IsInstanceOfType(e) && Equals(KeyOf(e), key));
                    if (found != null) nav.SetValue(entity, found);
                }
            }
        }

        private static void Detach(object owner, object removed)
        {
            foreach (var p in References(owner.GetType()))
                if (ReferenceEquals(p.GetValue(owner), removed) && p.CanWrite) p.SetValue(owner, null);
            foreach (var p in Collections(owner.GetType()))
            {
                var items = p.GetValue(owner);
                if (items != null && ElementOf(p.PropertyType).IsInstanceOfType(removed))
                    items.GetType().GetMethod("Remove")?.Invoke(items, new[] { removed });
            }
        }
    }
}
