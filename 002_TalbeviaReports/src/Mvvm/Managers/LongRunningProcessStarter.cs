/*
 * Runs an asynchronous worker that reports progress by handing it to a freshly created view model
 * and showing the LongRunningProcess view modelessly. The task result is whatever the dialog
 * service returns for that view.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Service;
using Talbevia.Reports.View;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Mvvm.Managers
{
    public class LongRunningProcessStarter : IStartLongRunningProcess
    {
        private readonly IShowDialog _showDialog;
        private readonly Func<ILongRunningProcessViewModel> _longRunningProcessViewModelFactory;

        public LongRunningProcessStarter(IShowDialog showDialog, Func<ILongRunningProcessViewModel> longRunningProcessViewModelFactory)
        {
            _showDialog = showDialog;
            _longRunningProcessViewModelFactory = longRunningProcessViewModelFactory;
        }

        public async Task<bool> ExecuteAsync(Func<IReportProgress, Task> worker)
        {
            // The factory gives a new view model on every call, so concurrent or repeated runs
            // never share a Worker.
            var longRunningProcessViewModel = _longRunningProcessViewModelFactory();
            longRunningProcessViewModel.Worker = worker;

            return await _showDialog.ShowModelessAsync<LongRunningProcess, ILongRunningProcessViewModel>(longRunningProcessViewModel);
        }
    }
}
