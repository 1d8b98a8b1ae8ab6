using System;
using Talbevia.Contracts.Attributes;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Not encrypted, so errors can be reported even when encryption fails.
    /// </summary>
    [Serializable]
    [IgnoreEncryption]
    public class Error
    {
        /// <summary>
        /// Without an explicit type the error counts as Critical.
        /// </summary>
        public Error(Exception exception) : this(exception, ErrorType.Critical)
        {
        }

        /// <summary>
        /// Wraps the message in a plain Exception, so no stack trace is kept.
        /// </summary>
        public Error(string message, ErrorType type) : this(new Exception(message), type)
        {
        }

        public Error(Exception exception, ErrorType type)
        {
            Exception = exception;
            Type = type;
        }

        public Exception Exception { get; set; }

        public ErrorType Type { get; set; }
    }
}
