/*
 * Dialog view model that holds an assignable async worker taking a progress reporter. It also
 * exposes an execute command and primary and secondary status text.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Service
{
    public interface ILongRunningProcessViewModel : IBasicDialogViewModel
    {
        Func<IReportProgress, Task> Worker { get; set; }
        IAsyncCommand ExecuteCommand { get; }
        string PrimaryProgressStatus {get;}
        string SecondaryProgressStatus {get;}
    }
}
