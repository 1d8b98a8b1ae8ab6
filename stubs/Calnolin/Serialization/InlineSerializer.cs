// Stand-in for the application framework (Calnolin): a serializer that writes a value as one string.
using System;
using System.Xml.Linq;

namespace Calnolin.Serialization
{
    public abstract class InlineSerializer : Serializer
    {
        public abstract string SerializeString(object value, Type expectedType, params SerializerAttribute[] serializerAttributes);

        public abstract object DeserializeString(string serializedValue, Type expectedType, params SerializerAttribute[] serializerAttributes);

        public override void Serialize(XElement element, object value, Type expectedType, params SerializerAttribute[] serializerAttributes)
        {
            element.Value = SerializeString(value, expectedType, serializerAttributes) ?? string.Empty;
        }

        public override object Deserialize(XElement element, Type expectedType, params SerializerAttribute[] serializerAttributes)
        {
            return DeserializeString(element.Value, expectedType, serializerAttributes);
        }
    }
}
