/*
 * Handles an exception by recording it in error telemetry and then passing it to the message box
 * service, which shows it or schedules it for later. While the application is shutting down, it
 * does nothing.
 */
using System;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// An exception handler which displays a message box with the exception message.
    /// </summary>
    public class MessageBoxErrorHandler : IMessageBoxErrorHandler
    {
        private readonly IShutdownIndicator _shutdownIndicator;
        private readonly IErrorTelemetry _errorTelemetry;
        private readonly IMessageBoxService _messageBoxService;

        public MessageBoxErrorHandler(IShutdownIndicator shutdownIndicator, IErrorTelemetry errorTelemetry, IMessageBoxService messageBoxService)
        {
            _shutdownIndicator = shutdownIndicator;
            _errorTelemetry = errorTelemetry;
            _messageBoxService = messageBoxService;
        }

        public void HandleIfNeeded(Exception exception, IntPtr? owner = null)
        {
            if(_shutdownIndicator.IsShuttingDown)
                return;

            _errorTelemetry.TrackErrorIfNeeded(exception);
            // The optional owner handle is passed through unchanged, and is null when the caller
            // gives none.
            _messageBoxService.ShowOrScheduleExceptionIfNeededNoDirectUsage(exception, owner);
        }
    }
}
