/*
 * Runs Excel interop actions so that an access violation is reported through the message-box error
 * handler and flushed to telemetry before it is rethrown. An optional follow-up action runs in
 * every case. RunSilent wraps the same call with Excel's DisplayAlerts turned off and restores the
 * previous setting afterwards, even on failure.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public sealed class HandleProcessCorruptedState : IHandleProcessCorruptedState
    {
        private readonly IMessageBoxErrorHandler _errorHandler;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ITelemetry _telemetry;

        public HandleProcessCorruptedState(IMessageBoxErrorHandler errorHandler, IGetExcelApplication getExcelApplication, ITelemetry telemetry)
        {
            _errorHandler = errorHandler;
            _getExcelApplication = getExcelApplication;
            _telemetry = telemetry;
        }

        /// <summary>
        /// These attributes let the catch block receive AccessViolationException, which the .NET
        /// Framework otherwise does not deliver to managed catch blocks for corrupted process
        /// state.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public void Try(Action action, Action finallyAction = null)
        {
            try
            {
                action();
            }
            catch (AccessViolationException e)
            {
                _errorHandler.HandleIfNeeded(e, default);
                // Telemetry is flushed before the rethrow so that buffered events are sent while
                // the exception continues upward.
                _telemetry.Instance.Flush();
                throw;
            }
            finally
            {
                if (finallyAction != null)
                    finallyAction();
            }
        }

        public TResult Try<TResult>(Func<TResult> func)
        {
            var returnValue = default(TResult);
            // The result stays default(TResult) only if func throws, and in that case the
            // exception propagates anyway. The statement body makes this call the Action
            // overload; an expression body would bind to this method again and recurse forever.
            Try(() => { returnValue = func(); });
            return returnValue;
        }

        public void RunSilent(Action action)
        {
            // Capturing the prior value means alerts that were already off stay off afterwards.
            bool originalDisplayAlerts = _getExcelApplication.Application.DisplayAlerts;
            _getExcelApplication.Application.DisplayAlerts = false;

            try
            {
                Try(action);
            }
            finally
            {
                _getExcelApplication.Application.DisplayAlerts = originalDisplayAlerts;
            }
        }
    }
}
