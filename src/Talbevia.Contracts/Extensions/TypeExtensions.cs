/*
 * Builds a type name without namespace, joining nested types to their outer types with '+' by
 * recursion, e.g. ResolveAddressRequest+Response.
 */
using System;
using System.Reflection;

namespace Talbevia.Contracts.Extensions
{
    public static class TypeExtensions
    {
        public static string GetTypeName(this Type type)
        {
            if (type.MemberType != MemberTypes.NestedType)
            {
                return type.Name;
            }

            return type.DeclaringType.GetTypeName() + "+" + type.Name;
        }
    }
}
