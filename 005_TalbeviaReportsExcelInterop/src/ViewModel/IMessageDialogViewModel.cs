/*
 * Message dialog view model that adds a title, a message, custom OK and Cancel texts, and an OK
 * command to the base dialog.
 */
using System.Windows.Input;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
   public interface IMessageDialogViewModel : IBasicDialogViewModel
   {
      string Title { get; }
      string Message { get; }
      string OkButtonText { get; }
      string CancelButtonText { get; }
      ICommand OkCommand { get; }
   }
}
