// Stand-in for the maker's VallaLio.Seed framework: sort and filter descriptions for paged queries,
// applied to any IQueryable by QueryInfoExtensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace VallaLio.Seed.NLayer.Data
{
    public enum OrderDirection
    {
        Ascending,
        Descending
    }

    public class SortInfo
    {
        public string Field { get; set; }
        public OrderDirection Direction { get; set; }
    }

    /// <summary>A named filter (Spec) with its argument; a Spec that names a property filters on it.</summary>
    public class FilterInfo
    {
        public string Spec { get; set; }
        public string Value { get; set; }
    }

    public static class QueryInfoExtensions
    {
        /// <summary>Sorts by each SortInfo in turn (Field may be a dotted path); no sort leaves the order unchanged.</summary>
        public static IQueryable<T> SortBy<T>(this IQueryable<T> query, IEnumerable<SortInfo> sortInfo)
        {
            if (sortInfo == null) return query;
            bool first = true;
            foreach (var sort in sortInfo.Where(s => s != null && !string.IsNullOrEmpty(s.Field)))
            {
                var parameter = Expression.Parameter(typeof(T), "x");
                Expression body = parameter;
                foreach (var member in sort.Field.Split('.'))
                    body = Expression.PropertyOrField(body, member);
                var lambda = Expression.Lambda(body, parameter);
                string method = first
                    ? (sort.Direction == OrderDirection.Descending ? "OrderByDescending" : "OrderBy")
                    : (sort.Direction == OrderDirection.Descending ? "ThenByDescending" : "ThenBy");
                query = (IQueryable<T>)query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method,
                    new[] { typeof(T), body.Type }, query.Expression, Expression.Quote(lambda)));
                first = false;
            }
            return query;
        }

        /// <summary>Keeps the rows whose property named by Spec equals Value (strings: contains Value).
        /// A null filter, or a Spec that names no property of T, keeps every row.</summary>
        public static IQueryable<T> FilterBy<T>(this IQueryable<T> query, FilterInfo filterInfo)
        {
            if (filterInfo == null || string.IsNullOrEmpty(filterInfo.Spec)) return query;
            var property = typeof(T).GetProperty(filterInfo.Spec);
            if (property == null) return query;
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression member = Expression.Property(parameter, property);
            Expression test;
            if (property.PropertyType == typeof(string))
            {
                if (filterInfo.Value == null) return query;
                test = Expression.AndAlso(Expression.NotEqual(member, Expression.Constant(null, typeof(string))),
                    Expression.Call(member, typeof(string).GetMethod("Contains", new[] { typeof(string) }), Expression.Constant(filterInfo.Value)));
            }
            else
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object value = filterInfo.Value == null ? null
                    : type == typeof(Guid) ? Guid.Parse(filterInfo.Value)
                    : type.IsEnum ? Enum.Parse(type, filterInfo.Value)
                    : Convert.ChangeType(filterInfo.Value, type, System.Globalization.CultureInfo.InvariantCulture);
                test = Expression.Equal(member, Expression.Constant(value, property.PropertyType));
            }
            return query.Where(Expression.Lambda<Func<T, bool>>(test, parameter));
        }

        public static IQueryable<T> FilterBy<T>(this IQueryable<T> query, IEnumerable<FilterInfo> filterInfo)
        {
            if (filterInfo == null) return query;
            foreach (var filter in filterInfo) query = query.FilterBy(filter);
            return query;
        }

        /// <summary>Page pageIndex of pageSize rows; pages count from 1, and 0 also gives the first page
        /// (the point-of-sale lists ask for page 1 of Int32.MaxValue rows to get every row).
        /// A pageSize of 0 or less returns every row. EF6 pages sorted input only: an unsorted query is sorted by Id
        /// (every row too, so that a query's order does not hang on its paging).</summary>
        public static IQueryable<T> Page<T>(this IQueryable<T> query, int pageIndex, int pageSize)
        {
            if (!IsSorted(query.Expression) && typeof(T).GetProperty("Id") != null)
                query = query.SortBy(new[] { new SortInfo { Field = "Id" } });
            if (pageSize <= 0) return query;
            return query.Skip(Math.Max(pageIndex - 1, 0) * pageSize).Take(pageSize);
        }

        private static bool IsSorted(Expression expression)
        {
            for (var call = expression as MethodCallExpression; call != null; call = call.Arguments.FirstOrDefault() as MethodCallExpression)
                if (call.Method.Name.StartsWith("OrderBy") || call.Method.Name.StartsWith("ThenBy")) return true;
            return false;
        }
    }
}
