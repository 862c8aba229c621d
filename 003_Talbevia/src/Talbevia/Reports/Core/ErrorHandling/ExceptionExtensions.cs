using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talbevia.Reports.Core.ErrorHandling
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Exceptions of these types (or derived ones) add nothing to a user message, and neither do
        /// their inner exceptions. A cancellation is not an error the user has to read about.
        /// </summary>
        public static readonly IReadOnlyList<Type> DefaultExceptionTypesCompletelyOmittedFromUserMessages = new[]
        {
            typeof(OperationCanceledException),
        };

        /// <summary>
        /// Wrappers whose own message is generic ("One or more errors occurred.", "Exception has
        /// been thrown by the target of an invocation."); only their inner exceptions are shown.
        /// </summary>
        public static readonly IReadOnlyList<Type> DefaultExceptionTypesOmittedFromUserMessagesButDisplayingInnerExceptions = new[]
        {
            typeof(AggregateException),
            typeof(TargetInvocationException),
            typeof(TypeInitializationException),
        };

        /// <summary>
        /// Joins the messages of the exception and of its inner exceptions, outermost first (all
        /// inner exceptions of an AggregateException, in order). Empty and repeated messages are
        /// left out. Null type lists mean the defaults above; the separator defaults to a new line.
        /// Returns an empty string when nothing is left to show.
        /// </summary>
        public static string GetFullMessage(
            this Exception exception,
            string separator = null,
            IEnumerable<Type> exceptionTypesCompletelyOmitted = null,
            IEnumerable<Type> exceptionTypesOmittedButDisplayingInnerExceptions = null)
        {
            var completelyOmitted = (exceptionTypesCompletelyOmitted ?? DefaultExceptionTypesCompletelyOmittedFromUserMessages).ToArray();
            var omittedButDisplayingInner = (exceptionTypesOmittedButDisplayingInnerExceptions ?? DefaultExceptionTypesOmittedFromUserMessagesButDisplayingInnerExceptions).ToArray();

            var messages = new List<string>();
            CollectMessages(exception, completelyOmitted, omittedButDisplayingInner, messages);
            return string.Join(separator ?? Environment.NewLine, messages);
        }

        private static void CollectMessages(Exception exception, Type[] completelyOmitted, Type[] omittedButDisplayingInner, List<string> messages)
        {
            if (exception == null || IsOfAnyType(exception, completelyOmitted))
                return;

            if (!IsOfAnyType(exception, omittedButDisplayingInner))
            {
                var message = exception.Message?.Trim();
                if (!string.IsNullOrEmpty(message) && !messages.Contains(message))
                    messages.Add(message);
            }

            if (exception is AggregateException aggregateException)
            {
                foreach (var innerException in aggregateException.InnerExceptions)
                    CollectMessages(innerException, completelyOmitted, omittedButDisplayingInner, messages);
            }
            else
            {
                CollectMessages(exception.InnerException, completelyOmitted, omittedButDisplayingInner, messages);
            }
        }

        private static bool IsOfAnyType(Exception exception, Type[] types) =>
            types.Any(type => type.IsInstanceOfType(exception));
    }
}
