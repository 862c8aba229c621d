/*
 * Runs a set of registered VBA macros through Excel's Application.Run on the main thread.
 * InvokeAsync first switches to the main thread, then checks the cancellation token, then runs
 * each callback in the collection's order. A failing macro does not stop the loop: its exception
 * is wrapped with the macro name and handed to the message-box error handler, and the next
 * callback runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
    public class InvokeVbaCallbacksService : IInvokeVbaCallbacks
    {
        private readonly ISwitchToMainThread _switchToMainThread;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;

        public InvokeVbaCallbacksService(
            ISwitchToMainThread switchToMainThread,
            IGetExcelApplication getExcelApplication,
            IMessageBoxErrorHandler messageBoxErrorHandler)
        {
            _switchToMainThread = switchToMainThread;
            _getExcelApplication = getExcelApplication;
            _messageBoxErrorHandler = messageBoxErrorHandler;
        }

        public async Task InvokeAsync(ICollection<VbaCallback> callbacks, CancellationToken cancellationToken)
        {
            // No guarantee we're on the main thread, but we need to be to access Excel
            await _switchToMainThread.YieldAsync();
            // Cancellation is checked only here, before the first macro. Once the loop starts,
            // every callback is attempted regardless of the token.
            cancellationToken.ThrowIfCancellationRequested();

            // The collection is enumerated as passed in. When it is a HashSet, as the
            // refresh-complete service passes, the order is not defined.
            foreach (var vbaCallback in callbacks)
            {
                try
                {
                    // Application.Run takes the macro name plus up to 30 optional arguments.
                    // Positions past the callback's last argument are filled with Type.Missing, so
                    // the macro sees them as omitted. For example, a callback with two arguments
                    // passes them first and Type.Missing for positions 3 to 30. Arguments beyond
                    // the thirtieth are not passed.
                    _getExcelApplication.Application.Run(
                        vbaCallback.FullyQualifiedMacroName,
                        vbaCallback.GetArgumentAtPositionOrMissing(1),
                        vbaCallback.GetArgumentAtPositionOrMissing(2),
                        vbaCallback.GetArgumentAtPositionOrMissing(3),
                        vbaCallback.GetArgumentAtPositionOrMissing(4),
                        vbaCallback.GetArgumentAtPositionOrMissing(5),
                        vbaCallback.GetArgumentAtPositionOrMissing(6),
                        vbaCallback.GetArgumentAtPositionOrMissing(7),
                        vbaCallback.GetArgumentAtPositionOrMissing(8),
                        vbaCallback.GetArgumentAtPositionOrMissing(9),
                        vbaCallback.GetArgumentAtPositionOrMissing(10),
                        vbaCallback.GetArgumentAtPositionOrMissing(11),
                        vbaCallback.GetArgumentAtPositionOrMissing(12),
                        vbaCallback.GetArgumentAtPositionOrMissing(13),
                        vbaCallback.GetArgumentAtPositionOrMissing(14),
                        vbaCallback.GetArgumentAtPositionOrMissing(15),
                        vbaCallback.GetArgumentAtPositionOrMissing(16),
                        vbaCallback.GetArgumentAtPositionOrMissing(17),
                        vbaCallback.GetArgumentAtPositionOrMissing(18),
                        vbaCallback.GetArgumentAtPositionOrMissing(19),
                        vbaCallback.GetArgumentAtPositionOrMissing(20),
                        vbaCallback.GetArgumentAtPositionOrMissing(21),
                        vbaCallback.GetArgumentAtPositionOrMissing(22),
                        vbaCallback.GetArgumentAtPositionOrMissing(23),
                        vbaCallback.GetArgumentAtPositionOrMissing(24),
                        vbaCallback.GetArgumentAtPositionOrMissing(25),
                        vbaCallback.GetArgumentAtPositionOrMissing(26),
                        vbaCallback.GetArgumentAtPositionOrMissing(27),
                        vbaCallback.GetArgumentAtPositionOrMissing(28),
                        vbaCallback.GetArgumentAtPositionOrMissing(29),
                        vbaCallback.GetArgumentAtPositionOrMissing(30)
                    );
                }
                catch (Exception e)
                {
                    // Wrapping keeps the macro name in the reported error, and catching here lets
                    // the remaining callbacks still run.
                    _messageBoxErrorHandler.HandleIfNeeded(new TalbeviaVbaCallbackException(vbaCallback.FullyQualifiedMacroName, e));
                }
            }
        }
    }
}
