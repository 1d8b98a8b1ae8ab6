/*
 * Reflection helpers: the simple name of a type's assembly, and the types of an assembly even when
 * some of them fail to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talbevia.Common.Extensions
{
    public static class TypeExtensions
    {
        public static string GetAssemblyName(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return type.Assembly.GetName().Name;
        }

        public static IEnumerable<Type> GetTypesSafely(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // A partial load failure leaves the loadable types in ex.Types, with null slots
                // for the failures; the nulls are dropped here.
                return ex.Types.Where(x => x != null);
            }
        }
    }
}
