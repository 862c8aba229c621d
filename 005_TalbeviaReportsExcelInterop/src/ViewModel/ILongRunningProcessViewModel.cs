/*
 * Dialog view model for a job that reports progress. It has a settable Worker that takes an
 * IReportProgress, an async ExecuteCommand, two progress status strings and a settable exception
 * handler, and it can be disposed.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
   public interface ILongRunningProcessViewModel : IBasicDialogViewModel, IDisposable
   {
      Func<IReportProgress, Task> Worker { get; set; }
      IAsyncCommand ExecuteCommand { get; }
      string PrimaryProgressStatus { get; }
      string SecondaryProgressStatus { get; }
      EventHandler<Exception> OnException { get; set; }
   }
}
