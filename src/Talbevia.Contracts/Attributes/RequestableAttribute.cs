/*
 * Marks a class or struct as a request and records the type of its reply; Inherited = false keeps
 * derived types from picking up the mark.
 */
using System;
using Talbevia.Contracts.Extensions;

namespace Talbevia.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class RequestableAttribute : Attribute
    {
        public Type ResponseType { get; }

        public RequestableAttribute(Type responseType)
        {
            if (responseType == null)
                throw new ArgumentNullException(nameof(responseType));

            ResponseType = responseType;
        }
    }
}
