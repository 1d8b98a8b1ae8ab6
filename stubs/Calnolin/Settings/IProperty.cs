// Stand-in for the application framework (Calnolin): a registered property of a PropertyStorage.
using System;
using System.Collections.Generic;

namespace Calnolin
{
    public interface IProperty
    {
        string Name { get; }

        Type OwnerType { get; }

        Type PropertyType { get; }

        /// <summary>
        /// False keeps the property out of the settings files.
        /// </summary>
        bool IsSerializable { get; }

        /// <summary>
        /// The attributes given by the property's AttributeDeclaration (serializer attributes, say).
        /// </summary>
        IReadOnlyList<Attribute> Attributes { get; }
    }
}
