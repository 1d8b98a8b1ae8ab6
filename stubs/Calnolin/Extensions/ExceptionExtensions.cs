// Stand-in for the application framework (Calnolin): the messages of an exception and of those it wraps, and the
// exception inside its wrappers.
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

        /// <summary>
        /// The exception that the wrappers (aggregates of tasks, invocations by reflection) carry inside.
        /// </summary>
        public static Exception GetSourceException(this Exception exception)
        {
            while ((exception is AggregateException || exception is System.Reflection.TargetInvocationException) && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception;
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
