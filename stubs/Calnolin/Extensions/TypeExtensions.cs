// Stand-in for the application framework (Calnolin): a type's default value.
using System;

namespace Calnolin.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// What a field of the type holds before it is set: zero for value types, null for the others.
        /// </summary>
        public static object GetSystemDefaultValue(this Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
