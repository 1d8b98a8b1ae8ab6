// Stand-in for the application framework (Calnolin): an attribute of a property that tells its serializer how to
// write the value.
using System;

namespace Calnolin.Serialization
{
    public abstract class SerializerAttribute : Attribute
    {
    }

    /// <summary>
    /// The serialized text is stored encrypted.
    /// </summary>
    public abstract class SerializerEncryptAttribute : SerializerAttribute
    {
        public abstract string Encrypt(string text);

        public abstract string Decrypt(string encryptedText);
    }
}
