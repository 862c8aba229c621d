using System;

namespace Talbevia.Reports.Core.ErrorHandling
{
    public static class MessageBoxErrorHandlerExtensions
    {
        /// <summary>
        /// Shows the exception under a leading message that says what failed; the exception itself
        /// becomes the inner exception, so its message follows in the box and telemetry keeps it.
        /// </summary>
        public static void Handle(this IMessageBoxErrorHandler messageBoxErrorHandler, Exception exception, string message)
        {
            if (messageBoxErrorHandler == null)
                throw new ArgumentNullException(nameof(messageBoxErrorHandler));

            messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(message, exception));
        }
    }
}
