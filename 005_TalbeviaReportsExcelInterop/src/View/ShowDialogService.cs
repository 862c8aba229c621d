/*
 * Shows WPF windows on top of Excel's active window, either modally or modeless with an awaitable
 * result. Each view is owned by the active window handle. While a scheduled distribution runs with
 * Excel windows hidden, modal dialogs open minimized and strongly typed views appear in the
 * taskbar. Modeless display falls back to a blocking modal call when VBA-originated code is
 * running. Otherwise it switches to the main thread and completes a task when the window closes or
 * a long-running view model raises an exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.View
{
    [ExcludeFromCodeCoverage]
    public class ShowDialogService : IShowDialog
    {
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly ISwitchToMainThread _switchToMainThread;
        private readonly IGetActiveWindowHandle _getActiveWindowHandle;
        private readonly IPreventProductionException _preventProductionException;
        private readonly IScheduledDistributionSettings _distributionSettings;

        public ShowDialogService(IIsVbaExecutionContext isVbaExecutionContext, ISwitchToMainThread switchToMainThread,
                                 IGetActiveWindowHandle getActiveWindowHandle, IPreventProductionException preventProductionException,
                                 IScheduledDistributionSettings distributionSettings)
        {
            _isVbaExecutionContext = isVbaExecutionContext;
            _switchToMainThread = switchToMainThread;
            _getActiveWindowHandle = getActiveWindowHandle;
            _preventProductionException = preventProductionException;
            _distributionSettings = distributionSettings;
        }

        /// <summary>
        /// True only while a distribution is scheduled to run and Excel windows are not to be
        /// displayed. In that case ShowDialog minimizes dialogs and CreateView puts views in the
        /// taskbar.
        /// </summary>
        private bool IsDistributionRunningInvisibly => _distributionSettings.IsDistributionScheduledForRun && !_distributionSettings.ShouldDisplayExcelWindows;

        public bool ShowModal<TView>() where TView : Window, new()
        {
            return ShowDialog(new TView());
        }

        /// <summary>
        /// Assigns the view model and sets ShowInTaskbar from the invisible-distribution check.
        /// Callers set the window owner afterwards.
        /// </summary>
        private TView CreateView<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class
        {
            var view = new TView
            {
                ViewModel = viewModel,
                ShowInTaskbar = IsDistributionRunningInvisibly
            };

            return view;
        }

        public bool ShowModal<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class
        {
            var view = CreateView<TView, TViewModel>(viewModel);
            return ShowDialog(view);
        }

        public async Task<bool> ShowModelessAsync<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class
        {
            // While VBA-originated code is running, the modeless path is replaced by a blocking
            // modal call, and its result is returned directly.
            if (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
                return ShowModal<TView, TViewModel>(viewModel);

            // The view is created only after execution has moved to the main thread.
            await _switchToMainThread.YieldAsync();

            // Completed either by the Closed handler or by the view model's exception event.
            // TrySet keeps the first outcome and ignores any later one.
            var taskCompletionSource = new TaskCompletionSource<bool>();

            var view = CreateView<TView, TViewModel>(viewModel);

            var interopHelper = new WindowInteropHelper(view);
            interopHelper.Owner = _getActiveWindowHandle.ActiveWindowHandle;

// reactivate parent if Excel window as the view is closing
            view.Closing += (sender, e) =>
            {
                // Wrapping the call means a failure to bring the owner to the foreground goes to
                // the wrapper instead of escaping the Closing event.
                _preventProductionException.Wrap(() =>
                {
                    NativeMethods.SetForegroundWindow(_getActiveWindowHandle.ActiveWindowHandle);
                }); 
            };

            view.Closed += (sender, e) =>
            {
                // A view model that is not a basic dialog, or a null DialogResult, yields true.
                // For example, an ILongRunningProcessViewModel that is not an
                // IBasicDialogViewModel always completes with true when closed.
                taskCompletionSource.TrySetResult((viewModel as IBasicDialogViewModel)?.DialogResult.GetValueOrDefault() ?? true);
            };

            // An exception raised by a long-running view model faults the returned task without
            // waiting for the window to close.
            if (viewModel is ILongRunningProcessViewModel longRunningProcessViewModel)
                longRunningProcessViewModel.OnException += (sender, exception) => taskCompletionSource.TrySetException(exception);

            view.Show();
            view.Activate();

            // Resumes only after Closed or OnException has completed the task source.
            return await taskCompletionSource.Task;
        }

        internal class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
            [System.Runtime.InteropServices.DefaultDllImportSearchPaths(System.Runtime.InteropServices.DllImportSearchPath.System32)]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }

        bool ShowDialog(Window dialog)
        {
            // A minimized window still blocks in ShowDialog until it closes.
            if (IsDistributionRunningInvisibly)
                dialog.WindowState = WindowState.Minimized;

            var interopHelper = new WindowInteropHelper(dialog);
            interopHelper.Owner = _getActiveWindowHandle.ActiveWindowHandle;

            try
            {
                // ShowDialog blocks until the window closes, and a null result maps to false.
                return dialog.ShowDialog() ?? false;
            }
            finally
            {
                // Close and Dispose run whether ShowDialog returned normally or threw.
                dialog.Close();

                if (dialog is IDisposable disposable)
                    disposable.Dispose();
            }
        }
    }
}
