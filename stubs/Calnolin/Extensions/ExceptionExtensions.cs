// Stand-in for the application framework (Calnolin): the messages of an exception and of those it wraps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnolin.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception and of every exception inside it, one a line; null for null.
        /// </summary>
        public static string ExtractExceptionMessages(this Exception exception)
        {
            return exception == null ? null : string.Join(Environment.NewLine, Flatten(exception).Select(e => e.Message).Distinct());
        }

        private static IEnumerable<Exception> Flatten(Exception exception)
        {
            yield return exception;

            var inner = exception is AggregateException aggregate ? aggregate.InnerExceptions : (IEnumerable<Exception>)new[] { exception.InnerException };
            foreach (var nested in inner.Where(e => e != null).SelectMany(Flatten))
            {
                yield return nested;
            }
        }
    }
}
