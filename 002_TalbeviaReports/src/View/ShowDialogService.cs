using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.View
{
    [ExcludeFromCodeCoverage]
    public class ShowDialogService : IShowDialog
    {
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly ISwitchToMainThread _switchToMainThread;
        private readonly IGetActiveWindowHandle _getActiveWindowHandle;
        
        public ShowDialogService(
            IIsVbaExecutionContext isVbaExecutionContext,
            ISwitchToMainThread switchToMainThread,
            IGetActiveWindowHandle getActiveWindowHandle) {
            this._isVbaExecutionContext = isVbaExecutionContext;
            this._switchToMainThread = switchToMainThread;
            this._getActiveWindowHandle = getActiveWindowHandle;
        }

        /// <summary>
        /// Returns true only when the dialog's result is true.
        /// </summary>
        public bool ShowModal<TView>() where TView : Window, new()
        {
            var dialog = new TView();
            return ShowDialog(dialog);
        }

        public bool ShowModal<TView, TViewModel>(TViewModel viewModel)
            where TView : Window, IStronglyTypedView<TViewModel>, new()
            where TViewModel : class
        {
            var dialog = new TView {ViewModel = viewModel};
            return ShowDialog(dialog);
        }

        public async Task<bool> ShowModelessAsync<TView, TViewModel>(TViewModel viewModel) where TView : Window, IStronglyTypedView<TViewModel>, new() where TViewModel : class
        {
            // In a VBA context the modeless request falls back to a modal dialog, which blocks
            // until it closes.
            if (_isVbaExecutionContext.IsVba)
            {
                return ShowModal<TView, TViewModel>(viewModel);
            }

            // The window is created after switching to the main thread, and it lives there.
            await _switchToMainThread.YieldAsync();
            TaskCompletionSource<bool> dialogClosed = new TaskCompletionSource<bool>();
            TView dialog = new TView { ViewModel = viewModel };
            var windowInteropHelper = new WindowInteropHelper(dialog);
            // Owned by the active window so the dialog stays above it.
            windowInteropHelper.Owner = this._getActiveWindowHandle.ActiveWindowHandle;
            // Yields true when the view model has no dialog result to report. Otherwise it yields
            // true only when that DialogResult is true.
            dialog.Closed += (sender, e) => dialogClosed.SetResult(!(viewModel is IBasicDialogViewModel dialogViewModel) || dialogViewModel.DialogResult == true);

            dialog.Show();
            dialog.Activate();

            // Completes only when the window closes, so the caller resumes after the dialog is
            // gone.
            return await dialogClosed.Task;
        }

        private bool ShowDialog(Window dialog)
        {
            var windowInteropHelper = new WindowInteropHelper(dialog);
            windowInteropHelper.Owner = this._getActiveWindowHandle.ActiveWindowHandle;
            try
            {
                // A null or false dialog result both count as false.
                return dialog.ShowDialog() == true;
            }
            finally
            {
                dialog.Close();
            }
        }
    }
}
