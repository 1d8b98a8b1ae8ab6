// Stand-in for the application framework (Calnolin): names a type that a serializer handles.
using System;

namespace Calnolin.Serialization
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class SupportedTypeAttribute : Attribute
    {
        /// <param name="type">The type handled.</param>
        /// <param name="includeDerived">Types derived from it are handled too.</param>
        /// <param name="includeNullable">Its Nullable form is handled too.</param>
        public SupportedTypeAttribute(Type type, bool includeDerived, bool includeNullable)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            IncludeDerived = includeDerived;
            IncludeNullable = includeNullable;
        }

        public Type Type { get; }

        public bool IncludeDerived { get; }

        public bool IncludeNullable { get; }

        public bool Supports(Type type)
        {
            return type == Type
                   || (IncludeDerived && Type.IsAssignableFrom(type))
                   || (IncludeNullable && Nullable.GetUnderlyingType(type) == Type);
        }
    }
}
