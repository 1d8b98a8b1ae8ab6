// Stand-in for the application framework (Calnolin): attribute and display-name lookups.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Calnolin.Extensions
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The attributes of the object's type, its base types included.
        /// </summary>
        public static AttributeCollection GetAttributes(this object obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));

            return new AttributeCollection(obj.GetType().GetCustomAttributes(true).Cast<Attribute>().ToArray());
        }

        public static IEnumerable<T> GetAttributes<T>(this Type type) where T : Attribute
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            return type.GetCustomAttributes<T>(true);
        }

        public static IEnumerable<T> Enumerate<T>(this AttributeCollection attributes) where T : Attribute
        {
            return attributes.OfType<T>();
        }

        /// <summary>
        /// The name given by [DisplayName] or [Display], else the type's own name.
        /// </summary>
        public static string GetDisplayName(this Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            return type.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName
                   ?? type.GetCustomAttribute<DisplayAttribute>()?.GetName()
                   ?? type.Name;
        }

        /// <summary>
        /// The name given to the enum member by [Display] or [DisplayName], else the member's name.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());

            return member?.GetCustomAttribute<DisplayAttribute>()?.GetName()
                   ?? member?.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName
                   ?? value.ToString();
        }
    }
}
