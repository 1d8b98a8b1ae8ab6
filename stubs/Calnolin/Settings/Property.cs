// Stand-in for the application framework (Calnolin): property registration, and a property with its default,
// coercion, validation and change callbacks.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Calnolin
{
    public static class Property
    {
        private static readonly List<IProperty> Registered = new List<IProperty>();

        public static IProperty Register<T>(Property<T> property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (string.IsNullOrEmpty(property.Name) || property.OwnerType == null)
            {
                throw new ArgumentException("A property needs a Name and an OwnerType.", nameof(property));
            }

            lock (Registered)
            {
                if (Registered.Any(p => p.OwnerType == property.OwnerType && p.Name == property.Name))
                {
                    throw new ArgumentException($"Property {property.OwnerType.Name}.{property.Name} is already registered.", nameof(property));
                }

                Registered.Add(property);
            }

            return property;
        }

        /// <summary>
        /// The properties that instances of the type hold: those of its base types first, each in registration order.
        /// </summary>
        internal static IReadOnlyList<IProperty> GetProperties(Type type)
        {
            var hierarchy = new List<Type>();
            for (var current = type; current != null; current = current.BaseType)
            {
                hierarchy.Insert(0, current);
            }

            // The properties are static fields: running the type initializers registers them.
            hierarchy.ForEach(t => RuntimeHelpers.RunClassConstructor(t.TypeHandle));

            lock (Registered)
            {
                return Registered.Where(p => p.OwnerType.IsAssignableFrom(type)).OrderBy(p => hierarchy.IndexOf(p.OwnerType)).ToList();
            }
        }
    }

    /// <summary>
    /// What PropertyStorage runs for a property, whatever its value type.
    /// </summary>
    internal interface IPropertyBehavior
    {
        object CheckValue(object value);
        object GetDefaultValue();
        object CoerceValue(PropertyStorage owner, object value);
        List<ValidationResult> Validate(PropertyStorage owner, object value);
        void OnChanged(PropertyStorage owner, object oldValue, object newValue);
    }

    public class Property<T> : IProperty, IPropertyBehavior
    {
        private IReadOnlyList<Attribute> _attributes;

        public string Name { get; set; }

        public Type OwnerType { get; set; }

        public Type PropertyType => typeof(T);

        public bool IsSerializable { get; set; } = true;

        public Func<T> DefaultValueAction { get; set; }

        public Action<CoerceValueArgs<T>> CoerceValueAction { get; set; }

        public Action<ValidateValueArgs<T>> ValidateAction { get; set; }

        public Action<PropertyChangedArgs<T>> PropertyChangedAction { get; set; }

        public Func<IEnumerable<Attribute>> AttributeDeclaration { get; set; }

        public IReadOnlyList<Attribute> Attributes => _attributes ?? (_attributes = AttributeDeclaration?.Invoke()?.ToList() ?? new List<Attribute>());

        object IPropertyBehavior.CheckValue(object value)
        {
            if (value is T || (value == null && default(T) == null))
            {
                return value;
            }

            throw new ArgumentException($"{OwnerType.Name}.{Name} takes {typeof(T).Name}, not {value?.GetType().Name ?? "null"}.");
        }

        object IPropertyBehavior.GetDefaultValue()
        {
            return DefaultValueAction == null ? default(T) : DefaultValueAction();
        }

        object IPropertyBehavior.CoerceValue(PropertyStorage owner, object value)
        {
            if (CoerceValueAction == null)
            {
                return value;
            }

            var args = new CoerceValueArgs<T>(owner, (T)value);
            CoerceValueAction(args);

            return args.Value;
        }

        List<ValidationResult> IPropertyBehavior.Validate(PropertyStorage owner, object value)
        {
            var args = new ValidateValueArgs<T>(owner, (T)value);
            ValidateAction?.Invoke(args);

            return args.Results;
        }

        void IPropertyBehavior.OnChanged(PropertyStorage owner, object oldValue, object newValue)
        {
            PropertyChangedAction?.Invoke(new PropertyChangedArgs<T>(owner, (T)oldValue, (T)newValue));
        }
    }

    public class CoerceValueArgs<T>
    {
        public CoerceValueArgs(PropertyStorage owner, T value)
        {
            Owner = owner;
            Value = value;
        }

        public PropertyStorage Owner { get; }

        /// <summary>
        /// The value being set; what the action leaves here is stored.
        /// </summary>
        public T Value { get; set; }
    }

    public class ValidateValueArgs<T>
    {
        public ValidateValueArgs(PropertyStorage owner, T value)
        {
            Owner = owner;
            Value = value;
        }

        public PropertyStorage Owner { get; }

        public T Value { get; }

        public List<ValidationResult> Results { get; } = new List<ValidationResult>();
    }

    public class PropertyChangedArgs<T>
    {
        public PropertyChangedArgs(PropertyStorage owner, T oldValue, T newValue)
        {
            Owner = owner;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public PropertyStorage Owner { get; }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
