using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
    [ExcludeFromCodeCoverage]
    public sealed class MessageBoxService : IMessageBoxService, IDisposable
    {   
        private readonly ISwitchToMainThread _switchToMainThread;
        private readonly IDangerousRunOnMainThread _runOnMainThread;
        private readonly INonThreadSafeShowMessageBox _messageBoxService;
        private readonly TaskQueue _dialogQueue = new TaskQueue();

        public MessageBoxService(ISwitchToMainThread switchToMainThread, IDangerousRunOnMainThread runOnMainThread, INonThreadSafeShowMessageBox messageBoxService)
        {
            _switchToMainThread = switchToMainThread;
            _runOnMainThread = runOnMainThread;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Fire-and-forget: the message box is queued on the main thread and the caller never waits
        /// for it or sees its exceptions.
        /// </summary>
        public void ShowOrScheduleExceptionIfNeededNoDirectUsage(Exception exception, IntPtr? owner = null)
        {
            _runOnMainThread.BeginInvoke(() => _messageBoxService.ShowExceptionIfNeeded(exception, owner));
        }

        public void ShowOrScheduleWarning(string title, string message, IntPtr? owner = null)
        {
            _runOnMainThread.BeginInvoke(() => _messageBoxService.ShowWarning(title, message, owner));
        }

        public void ShowOrScheduleInfo(string title, string message, IntPtr? owner = null)
        {
            _runOnMainThread.BeginInvoke(() => _messageBoxService.ShowInfo(title, message, owner));
        }
        
        /// <summary>
        /// Every awaited dialog goes through one queue, so two callers never have message boxes
        /// open at once; each waits for the one before it.
        /// </summary>
        private async Task DoOnMainThreadAsync(Action action)
        {
            await _dialogQueue.Enqueue(async () =>
            {
                // The switch happens inside the queued work, so the action runs on the main thread
                // only after earlier dialogs have closed.
                await _switchToMainThread.YieldAsync();
                // Excel Application is not re-entrant, so we don't have to worry about other modal dialogs being open.
                // Normal Excel user actions are blocked when the dialog is shown.
                // As long as this dialog is open, we are guaranteed that an user cannot call other macro functions.
                action();
            });
        }
        
        /// <summary>
        /// Same queueing as DoOnMainThreadAsync, but it hands the dialog result back to the
        /// awaiting caller.
        /// </summary>
        private async Task<TResult> ReturnFromMainThreadAsync<TResult>(Func<TResult> get)
        {
            return await _dialogQueue.Enqueue(async () =>
            {
                await _switchToMainThread.YieldAsync();
                // Excel Application is not re-entrant, so we don't have to worry about other modal dialogs being open.
                // Normal Excel user actions are blocked when the dialog is shown.
                // As long as this dialog is open, we are guaranteed that an user cannot call other macro functions.
                return get();
            });
        }

        public async Task ShowWarningAsync(string title, string message, IntPtr? owner = null)
        {
            await DoOnMainThreadAsync(() => _messageBoxService.ShowWarning(title, message, owner));
        }

        public async Task ShowInfoAsync(string title, string message, IntPtr? owner = null)
        {
            await DoOnMainThreadAsync(() => _messageBoxService.ShowInfo(title, message, owner));
        }

        public async Task<DialogResult> ShowConfirmationYesNoAsync(string title, string message, IntPtr? owner = null)
        {
            return await ReturnFromMainThreadAsync(() => _messageBoxService.ShowConfirmationYesNo(title, message, owner));
        }
        
        public async Task<DialogResult> ShowConfirmationOkCancelAsync(string title, string message, IntPtr? owner = null)
        {
            return await ReturnFromMainThreadAsync(() => _messageBoxService.ShowConfirmationOkCancel(title, message, owner));
        }

        public async Task<DialogResult> ShowErrorOkCancelAsync(string message, IntPtr? owner = null)
        {
            return await ReturnFromMainThreadAsync(() => _messageBoxService.ShowErrorOkCancel(message, owner));
        }

        /// <summary>
        /// Disposes the queue; dialogs still pending at that point depend on how TaskQueue handles
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            _dialogQueue.Dispose();
        }
    }
}
