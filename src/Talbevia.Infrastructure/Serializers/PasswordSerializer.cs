using System;
using System.ComponentModel.Composition;
using System.Linq;
using Talbevia.Common.Security;
using Calnolin.Extensions;
using Calnolin.Serialization;

namespace Talbevia.Serializers
{
    /// <summary>
    /// Shared means a single serializer instance handles every Password value.
    /// </summary>
    [SupportedType(typeof(Password), false, false)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PasswordSerializer : InlineSerializer
    {
        /// <summary>
        /// Deserializes the string.
        /// </summary>
        /// <param name="serializedValue">The serialized value.</param>
        /// <param name="expectedType">Expected type of the value.</param>
        /// <param name="serializerAttributes">The serializer attributes.</param>
        /// <returns>
        /// Deserialized object.
        /// </returns>
        public override object DeserializeString(string serializedValue, Type expectedType, params SerializerAttribute[] serializerAttributes)
        {
            // The type is checked before any decryption is attempted.
            if (!IsValid(expectedType))
                throw new ArgumentException("{0} type not valid".FormatText(expectedType));

            // Only the first encrypt attribute is used. Decryption happens before CreateFromHash,
            // reversing the order in SerializeString. Without the attribute, the string is taken
            // as the hash itself.
            var encryptAttribute = serializerAttributes.OfType<SerializerEncryptAttribute>().FirstOrDefault();
            if (encryptAttribute != null)
                serializedValue = encryptAttribute.Decrypt(serializedValue);

            return Password.CreateFromHash(serializedValue);
        }

        /// <summary>
        /// Serializes the specified value to string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="expectedType">Expected type of the value.</param>
        /// <param name="serializerAttributes">The serializer attributes.</param>
        /// <returns>
        /// Serialized value.
        /// </returns>
        public override string SerializeString(object value, Type expectedType, params SerializerAttribute[] serializerAttributes)
        {
            // Null is written as the hash of Password.Empty, so reading it back yields a Password
            // rather than null. This substitution happens before the type check.
            if(value == null)
                value = Password.Empty;

            if(!IsValid(expectedType))
                throw new ArgumentException("{0} type not valid".FormatText(expectedType));

            // Only the hash is written, never the password text. A non-Password value throws
            // InvalidCastException here.
            var password = (Password)value;
            var hash = password.Hash;

            var encryptAttribute = serializerAttributes.OfType<SerializerEncryptAttribute>().FirstOrDefault();
            if (encryptAttribute != null)
                hash = encryptAttribute.Encrypt(hash);

            return hash;
        }
    }
}
