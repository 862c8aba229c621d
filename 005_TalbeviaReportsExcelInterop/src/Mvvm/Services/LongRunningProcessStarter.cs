/*
 * Runs a caller-supplied action inside a modeless LongRunningProcess dialog. For each call, a
 * fresh view model is built from the factory, given the action as its Worker, and handed to
 * IShowDialog, whose boolean result is returned unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
    public class LongRunningProcessStarter : IStartLongRunningProcess
    {
        private readonly IShowDialog _showDialog;
        private readonly Func<bool, ILongRunningProcessViewModel> _longRunningProcessViewModelFactory;

        public LongRunningProcessStarter(IShowDialog showDialog, Func<bool, ILongRunningProcessViewModel> longRunningProcessViewModelFactory)
        {
            _showDialog = showDialog;
            _longRunningProcessViewModelFactory = longRunningProcessViewModelFactory;
        }

        public async Task<bool> ExecuteAsync(Func<IReportProgress, Task> action, bool shouldDisableEvents)
        {
            // The flag goes straight to the factory; this class never reads it itself.
            var viewModel = _longRunningProcessViewModelFactory(shouldDisableEvents);
            viewModel.Worker = action;
            return await _showDialog.ShowModelessAsync<LongRunningProcess, ILongRunningProcessViewModel>(viewModel);
        }
    }
}
