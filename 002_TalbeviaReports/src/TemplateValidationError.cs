/*
 * Holds one immutable validation message, given directly or built from a composite format string
 * and arguments.
 */
namespace Talbevia.Reports
{
    public class TemplateValidationError
    {
        public TemplateValidationError(string message)
        {
            this.Message = message;
        }

        /// <summary>
        /// Formats eagerly through string.Format, which throws if the format is null or refers past
        /// the supplied arguments.
        /// </summary>
        public TemplateValidationError(string format, params object[] args)
            : this(string.Format(format, args))
        {
        }

        public string Message { get; }
    }
}
