/*
 * Runs a caller-supplied worker inside a progress dialog that shows primary and throttled
 * secondary progress text, and lets the dialog's close request cancel the work. Executing the
 * command creates a fresh cancellation source, opens a long-Excel-operation scope and awaits the
 * worker, passing this object as its progress reporter. It then sets DialogResult to true on
 * success or to false on any exception. Cancellation reaches the worker through Report, which
 * throws once the source is cancelled, or through CancellationToken.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.ExcelInterop.Util;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public class LongRunningProcessViewModel : BasicDialogViewModel, ILongRunningProcessViewModel, IReportProgress
    {
        private CancellationTokenSource _cancellationSource;
        private string _primaryProgressStatus;
        private string _secondaryProgressStatus;
        private IAsyncCommand _executeCommand;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly IExcelScopeFactory<IIndicateLongExcelOperationScope, bool> _indicateLongExcelOperationScopeFactory;
        private readonly IAwaitableRelayCommandFactory _awaitableRelayCommandFactory;
        private readonly IPrimaryProgressEventSource _primaryProgressEventSource;
        private readonly IDisposable _primaryProgressSubscription;
        private readonly IDisposable _secondaryProgressSubscription;
        private readonly bool _shouldDisableEvents;

        public LongRunningProcessViewModel(IPrimaryProgressObservable primaryProgressObservable,
            IThrottledGentleProgressObservableFactory throttledGentleProgressObservableFactory,
            IMessageBoxErrorHandler messageBoxErrorHandler, IExcelScopeFactory<IIndicateLongExcelOperationScope, bool> indicateLongExcelOperationScopeFactory,
            IAwaitableRelayCommandFactory awaitableRelayCommandFactory, IPrimaryProgressEventSource primaryProgressEventSource, bool shouldDisableEvents)
        {
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
            _awaitableRelayCommandFactory = awaitableRelayCommandFactory;
            _primaryProgressEventSource = primaryProgressEventSource;
            _shouldDisableEvents = shouldDisableEvents;
            // Both subscriptions push incoming status text into bindable properties and stay
            // active until Dispose.
            _primaryProgressSubscription = primaryProgressObservable.PrimaryProgress.Subscribe(status => PrimaryProgressStatus = status);
            _secondaryProgressSubscription =
                throttledGentleProgressObservableFactory.Create(Constants.SecondaryProgressUpdateFrequency)
                    .Subscribe(status => SecondaryProgressStatus = status);
        }

        /// <summary>
        /// The command is built on first access, and the same instance is returned afterwards.
        /// </summary>
        public IAsyncCommand ExecuteCommand => _executeCommand ?? (_executeCommand = _awaitableRelayCommandFactory.Create(ExecuteAsync));

        public Func<IReportProgress, Task> Worker { get; set; }

        public string PrimaryProgressStatus
        {
            get { return _primaryProgressStatus; }
            set { Set(() => PrimaryProgressStatus, ref _primaryProgressStatus, value); }
        }

        public string SecondaryProgressStatus
        {
            get { return _secondaryProgressStatus; }
            set { Set(() => SecondaryProgressStatus, ref _secondaryProgressStatus, value); }
        }

        public EventHandler<Exception> OnException { get; set; }

        private async Task ExecuteAsync()
        {
            if (Worker == null)
            {
                throw new ArgumentException("You must set the Action to be execute by this long-running process.");
            }

            // Each run gets a new source, so a cancel from an earlier run does not carry over.
            // CancellationToken and Report depend on this having run first.
            _cancellationSource = new CancellationTokenSource();
            Report(Resources.StartingProcess);

            // The scope is disposed asynchronously when the method exits, after DialogResult has
            // been set in either branch.
            await using var _ = await _indicateLongExcelOperationScopeFactory.CreateAsync(_shouldDisableEvents);

            try
            {
                await Worker(this);
                DialogResult = true;
            }
            catch (Exception e)
            {
                // An assigned OnException replaces the message box, including for the cancellation
                // exception thrown by Report.
                if (OnException != null) { OnException(this, e); }
                else { _messageBoxErrorHandler.HandleIfNeeded(e); }
                DialogResult = false;
            }

        }

        /// <summary>
        /// Closing does not end the dialog here; it cancels the run instead. The worker's next
        /// Report call then throws, so ExecuteAsync sets DialogResult to false.
        /// </summary>
        protected override void CloseDialog()
        {
            _cancellationSource?.Cancel();
        }

        public CancellationToken CancellationToken => _cancellationSource.Token;

        public override string HelpUrl => "Unused";

        public void Report(string progressStatus)
        {
            _primaryProgressEventSource.ReportProgress(progressStatus);
            // Progress is published before the check, so the last status still shows when a
            // cancelled run stops.
            _cancellationSource.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Formats through the Format extension, then follows the single-string path, including its
        /// cancellation check.
        /// </summary>
        public void Report(string progressFormat, params string[] args)
        {
            Report(progressFormat.Format(args));
        }

        public void Dispose()
        {
            _primaryProgressSubscription.Dispose();
            _secondaryProgressSubscription.Dispose();
            _cancellationSource.Dispose();
        }
    }
}
