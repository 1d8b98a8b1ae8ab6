// Stand-in for the application framework (Calnolin): a serializer of the values of one or more types into settings
// files. Every subclass is a MEF export of Serializer, found once its type is registered with FoundationComposition.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Calnolin.Serialization;

namespace Calnolin
{
    [InheritedExport(typeof(Serializer))]
    public abstract class Serializer
    {
        /// <summary>
        /// True when one of the serializer's [SupportedType] attributes covers the type.
        /// </summary>
        public virtual bool IsValid(Type type)
        {
            return type != null && GetType().GetCustomAttributes<SupportedTypeAttribute>(true).Any(a => a.Supports(type));
        }

        public abstract void Serialize(XElement element, object value, Type expectedType, params SerializerAttribute[] serializerAttributes);

        public abstract object Deserialize(XElement element, Type expectedType, params SerializerAttribute[] serializerAttributes);
    }
}
