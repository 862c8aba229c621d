/*
 * Runs a caller-supplied asynchronous worker behind a progress dialog and ends the dialog with the
 * worker's outcome. The caller sets Worker and then runs ExecuteCommand. The worker receives this
 * object as IReportProgress and calls Report to set the primary status line. Meanwhile, a
 * throttled observable subscribed in the constructor feeds the secondary line until Dispose ends
 * the subscription. Closing the dialog only signals cancellation; the worker stops at its next
 * Report call, after which ExecuteAsync sets DialogResult.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ViewModel
{
    class LongRunningProcessViewModel : BasicDialogViewModel, ILongRunningProcessViewModel
    {
        public LongRunningProcessViewModel(ISwitchToMacroContext switchToMacroContext, IThrottledGentleProgressObservableFactory throttledGentleProgressObservableFactory,
                                           IMessageBoxErrorHandler messageBoxErrorHandler, Func<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;

            _subscription = throttledGentleProgressObservableFactory.Create(Constants.SecondaryProgressUpdateFrequency)
                .Subscribe(status => SecondaryProgressStatus = status);
        }

        private CancellationTokenSource _cancellationSource;
        private string _primaryProgressStatus;
        private string _secondaryProgressStatus;
        private IAsyncCommand _executeCommand;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly Func<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
        private readonly IDisposable _subscription;

        public IAsyncCommand ExecuteCommand => _executeCommand ?? (_executeCommand = new AwaitableRelayCommand(ExecuteAsync));

        public Func<IReportProgress, Task> Worker { get; set; }

        private async Task ExecuteAsync()
        {
            if (Worker == null)
            {
                throw new ArgumentException("You must set the Action to be execute by this long-running process.");
            }

            // A new source is created for each run. CancellationToken and Report both read it, so
            // they can only be used after ExecuteAsync has reached this line.
            _cancellationSource = new CancellationTokenSource();
            PrimaryProgressStatus = Resources.StartingProcess;

            await _switchToMacroContext.YieldAsync();

            // The scope is disposed asynchronously when the method ends, which is after
            // DialogResult has been set in either branch.
            await using var _ = _indicateLongExcelOperationScopeFactory();

            try
            {
                await Worker(this);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure goes to the error handler and gives a false dialog result. This
                // includes the OperationCanceledException that Report throws after cancellation.
                _messageBoxErrorHandler.HandleIfNeeded(ex);
                DialogResult = false;
            }
        }

        /// <summary>
        /// This override does not call the base method, so closing only requests cancellation. The
        /// dialog result comes later from ExecuteAsync, once the worker returns or throws.
        /// </summary>
        protected override void CloseDialog()
        {
            _cancellationSource?.Cancel();
        }

        public CancellationToken CancellationToken => _cancellationSource.Token;

        public string PrimaryProgressStatus
        {
            get => _primaryProgressStatus;
            set => Set(ref _primaryProgressStatus, value);
        }

        public string SecondaryProgressStatus
        {
            get => _secondaryProgressStatus;
            set => Set(ref _secondaryProgressStatus, value);
        }

        public override string HelpUrl => "Unused";

        public void Report(string progressStatus)
        {
            PrimaryProgressStatus = progressStatus;
            // Cancellation is checked after the status is shown, so a worker can only be
            // interrupted at the points where it reports progress.
            _cancellationSource.Token.ThrowIfCancellationRequested();
        }

        public void Report(string progressFormat, params string[] args)
        {
            Report(string.Format(progressFormat, args));
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
