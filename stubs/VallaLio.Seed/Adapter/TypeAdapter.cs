// Stand-in for the maker's VallaLio.Seed framework: the type adapter, handed on to Mapster.
// Maps by member name from each object's runtime type (anonymous objects included); null gives null;
// collections map element by element; back-references are not followed twice.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mapster;

namespace VallaLio.Seed.Adapter
{
    public enum AdaptMode
    {
        /// <summary>Members by name, nested objects included (the one-argument form does the same).</summary>
        Full
    }

    public interface ITypeAdapter
    {
        TTarget Adapt<TTarget>(object source);
        TTarget Adapt<TTarget>(object source, AdaptMode mode);
    }

    public static class TypeAdapterFactory
    {
        private static readonly TypeAdapterConfig Config = CreateConfig();
        private static readonly ITypeAdapter Adapter = new MapsterTypeAdapter();

        private static TypeAdapterConfig CreateConfig()
        {
            var config = new TypeAdapterConfig();
            config.Default.PreserveReference(true);
            return config;
        }

        public static ITypeAdapter CreateTypeAdapter()
        {
            return Adapter;
        }

        private class MapsterTypeAdapter : ITypeAdapter
        {
            public TTarget Adapt<TTarget>(object source)
            {
                return (TTarget)Map(source, typeof(TTarget));
            }

            public TTarget Adapt<TTarget>(object source, AdaptMode mode)
            {
                return Adapt<TTarget>(source);
            }

            private static object Map(object source, Type target)
            {
                if (source == null) return null;
                var element = ElementType(target);
                if (element != null && !(source is string) && source is IEnumerable items)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (var item in items) list.Add(Map(item, element));
                    if (target.IsArray)
                    {
                        var array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        return array;
                    }
                    return target.IsAssignableFrom(list.GetType()) ? list : Activator.CreateInstance(target, list);
                }
                return source.Adapt(source.GetType(), target, Config);
            }

            private static Type ElementType(Type target)
            {
                if (target == typeof(string)) return null;
                if (target.IsArray) return target.GetElementType();
                if (!target.IsGenericType) return null;
                var enumerable = new[] { target }.Concat(target.GetInterfaces())
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                return enumerable?.GetGenericArguments()[0];
            }
        }
    }
}
