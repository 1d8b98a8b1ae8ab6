// Stand-in for the application framework (Calnolin): writes settings sections as XML and reads them back.
// A value is written by the serializer registered for its type (FoundationComposition), else as a nested
// PropertyStorage, as text where its TypeConverter turns it to and from a string, as a list of items, or by its
// public read-write properties.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calnolin.Common;
using Calnolin.Serialization;

namespace Calnolin.Application.Settings.Serializers
{
    public interface ISettingsSerializer
    {
        string Serialize(ApplicationSettingsComposite settings);

        void Deserialize(string content, ApplicationSettingsComposite settings);
    }

    public class XMLSerializer : ISettingsSerializer
    {
        private const string SectionElement = "Section";
        private const string ItemElement = "Item";
        private const string TypeAttribute = "Type";
        private const string KeyAttribute = "Key";
        private const string NullAttribute = "Null";

        public string Serialize(ApplicationSettingsComposite settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            var root = new XElement("Settings");
            foreach (var section in settings.GetSections())
            {
                var element = new XElement(SectionElement, new XAttribute(TypeAttribute, GetTypeName(section.Type)));
                if (section.Key != null)
                {
                    element.SetAttributeValue(KeyAttribute, section.Key);
                }

                WriteStorage(element, section.Value);
                root.Add(element);
            }

            using (var writer = new Utf8StringWriter())
            {
                new XDocument(root).Save(writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Loads each stored section into the settings' section of that type and key. Sections of unknown or
        /// disallowed types, and values of properties that are gone, are passed over.
        /// </summary>
        public void Deserialize(string content, ApplicationSettingsComposite settings)
        {
            if (content == null) throw new ArgumentNullException(nameof(content));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            foreach (var element in XDocument.Parse(content).Root?.Elements(SectionElement) ?? Enumerable.Empty<XElement>())
            {
                var type = ResolveType((string)element.Attribute(TypeAttribute));
                var key = (string)element.Attribute(KeyAttribute);
                if (type == null || !typeof(PropertyStorage).IsAssignableFrom(type) || !settings.IsSectionAllowed(type, key))
                {
                    continue;
                }

                ReadStorage(element, settings.Section(type, key));
            }
        }

        private static void WriteStorage(XElement element, PropertyStorage storage)
        {
            foreach (var property in Property.GetProperties(storage.GetType()).Where(p => p.IsSerializable))
            {
                var child = new XElement(property.Name);
                WriteValue(child, storage.GetValue(property), property.PropertyType, property.Attributes.OfType<SerializerAttribute>().ToArray());
                element.Add(child);
            }
        }

        private static void ReadStorage(XElement element, PropertyStorage storage)
        {
            foreach (var property in Property.GetProperties(storage.GetType()).Where(p => p.IsSerializable))
            {
                var child = element.Element(property.Name);
                if (child == null)
                {
                    continue;
                }

                try
                {
                    storage.SetValue(property, ReadValue(child, property.PropertyType, property.Attributes.OfType<SerializerAttribute>().ToArray()));
                }
                catch (Exception e) when (!(e is InvalidDataException))
                {
                    throw new InvalidDataException($"Cannot read {property.OwnerType.Name}.{property.Name}: {e.Message}", e);
                }
            }
        }

        private static void WriteValue(XElement element, object value, Type declaredType, SerializerAttribute[] attributes)
        {
            if (value == null)
            {
                element.SetAttributeValue(NullAttribute, true);
                return;
            }

            var type = value.GetType();
            if (type != declaredType && type != Nullable.GetUnderlyingType(declaredType))
            {
                element.SetAttributeValue(TypeAttribute, GetTypeName(type));
            }

            var serializer = FoundationComposition.FindSerializer(type);
            if (serializer != null)
            {
                serializer.Serialize(element, value, type, attributes);
            }
            else if (value is PropertyStorage storage)
            {
                WriteStorage(element, storage);
            }
            else if (IsText(type, out var converter))
            {
                var text = value is float single ? single.ToString("R", CultureInfo.InvariantCulture)
                    : value is double number ? number.ToString("R", CultureInfo.InvariantCulture)
                    : converter.ConvertToInvariantString(value);
                element.Value = Encrypt(attributes, text) ?? string.Empty;
            }
            else if (value is IList list)
            {
                var itemType = GetItemType(type);
                foreach (var item in list)
                {
                    var child = new XElement(ItemElement);
                    WriteValue(child, item, itemType, new SerializerAttribute[0]);
                    element.Add(child);
                }
            }
            else
            {
                foreach (var property in GetDataProperties(type))
                {
                    var child = new XElement(property.Name);
                    WriteValue(child, property.GetValue(value), property.PropertyType, new SerializerAttribute[0]);
                    element.Add(child);
                }
            }
        }

        private static object ReadValue(XElement element, Type declaredType, SerializerAttribute[] attributes)
        {
            if ((bool?)element.Attribute(NullAttribute) == true)
            {
                return null;
            }

            var typeName = (string)element.Attribute(TypeAttribute);
            var type = typeName == null ? Nullable.GetUnderlyingType(declaredType) ?? declaredType : ResolveType(typeName);
            if (type == null)
            {
                throw new InvalidDataException($"Unknown type {typeName}.");
            }

            var serializer = FoundationComposition.FindSerializer(type);
            if (serializer != null)
            {
                return serializer.Deserialize(element, type, attributes);
            }

            if (typeof(PropertyStorage).IsAssignableFrom(type))
            {
                var storage = (PropertyStorage)Activator.CreateInstance(type, true);
                ReadStorage(element, storage);
                return storage;
            }

            if (IsText(type, out var converter))
            {
                return converter.ConvertFromInvariantString(Decrypt(attributes, element.Value));
            }

            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type, true);
                var itemType = GetItemType(type);
                foreach (var child in element.Elements(ItemElement))
                {
                    list.Add(ReadValue(child, itemType, new SerializerAttribute[0]));
                }

                return list;
            }

            var value = Activator.CreateInstance(type, true);
            foreach (var property in GetDataProperties(type))
            {
                var child = element.Element(property.Name);
                if (child != null)
                {
                    property.SetValue(value, ReadValue(child, property.PropertyType, new SerializerAttribute[0]));
                }
            }

            return value;
        }

        private static bool IsText(Type type, out TypeConverter converter)
        {
            converter = TypeDescriptor.GetConverter(type);

            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
        }

        private static Type GetItemType(Type listType)
        {
            return listType.GetInterfaces().Concat(new[] { listType })
                       .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))
                       ?.GetGenericArguments()[0] ?? typeof(object);
        }

        /// <summary>
        /// The public read-write properties of a type that has no serializer of its own; a type without any is
        /// not written, rather than written empty.
        /// </summary>
        private static System.Reflection.PropertyInfo[] GetDataProperties(Type type)
        {
            var properties = type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
            if (properties.Length == 0 || (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null))
            {
                throw new NotSupportedException($"No serializer is registered for {type.FullName}.");
            }

            return properties;
        }

        private static string Encrypt(SerializerAttribute[] attributes, string text)
        {
            var encryption = attributes.OfType<SerializerEncryptAttribute>().FirstOrDefault();

            return encryption == null ? text : encryption.Encrypt(text);
        }

        private static string Decrypt(SerializerAttribute[] attributes, string text)
        {
            var encryption = attributes.OfType<SerializerEncryptAttribute>().FirstOrDefault();

            return encryption == null ? text : encryption.Decrypt(text);
        }

        private static string GetTypeName(Type type)
        {
            return $"{type.FullName}, {type.Assembly.GetName().Name}";
        }

        /// <summary>
        /// Finds the type by its name, also in the assemblies loaded from files outside the probing path.
        /// </summary>
        private static Type ResolveType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            var type = Type.GetType(typeName, false);
            if (type != null)
            {
                return type;
            }

            var fullName = typeName.Split(',')[0].Trim();
            return typeName.Contains("[") ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter()
                : base(CultureInfo.InvariantCulture)
            {
            }

            public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
        }
    }
}
