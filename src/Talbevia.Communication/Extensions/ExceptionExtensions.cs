/*
 * Wraps a non-null exception in an Error of the given type, Unknown by default; null throws
 * ArgumentNullException.
 */
using System;
using Talbevia.Contracts;

namespace Talbevia.Communication.Extensions
{
    public static class ExceptionExtensions
    {
        public static Error ToError(this Exception exception, ErrorType type = ErrorType.Unknown)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            return new Error(exception, type);
        }
    }
}
