/*
 * Marker attribute with no members, placed on classes or structs.
 */
using System;

namespace Talbevia.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class IgnoreEncryptionAttribute : Attribute
    {
    }
}
