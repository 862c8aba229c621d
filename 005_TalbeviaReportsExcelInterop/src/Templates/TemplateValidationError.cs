/*
 * Carries one validation message plus a flag for schema-related problems. The extensions add only
 * non-schema errors to a collection, formatting the message first when arguments are given.
 */
using System.Collections.Generic;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    public class TemplateValidationError
    {
        public TemplateValidationError(string format, params object[] args)
            : this(format.Format(args), false)
        {
        }

        public TemplateValidationError(string message, bool isTemplateSchemaRelated = false)
        {
            Message = message;
            IsTemplateSchemaRelated = isTemplateSchemaRelated;
        }

        public string Message { get; }

        public bool IsTemplateSchemaRelated { get; }
    }

    public static class TemplateValidationErrorListExtensions
    {
        /// <summary>
        /// A call with a message and no arguments binds here rather than to the params overload, so
        /// braces in the message are kept unformatted.
        /// </summary>
        public static void AddValidationError(this ICollection<TemplateValidationError> errors, string message)
        {
            errors.Add(new TemplateValidationError(message, false));
        }

        public static void AddValidationError(this ICollection<TemplateValidationError> errors, string format, params object[] args)
        {
            errors.AddValidationError(format.Format(args));
        }
    }
}
