/*
 * Base dialog view model with a nullable result, cancel and help commands, and an optional owner
 * handle.
 */
using System.Windows.Input;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
   public interface IBasicDialogViewModel
   {
      bool? DialogResult { get; }
      ICommand CancelCommand { get; }
      ICommand HelpCommand { get; }
      nint? Owner { get; set; }
   }
}
