/*
 * Shows a modal titled message, optionally with an owner window and custom button texts, and
 * returns a bool.
 */
namespace Talbevia.Reports.ExcelInterop.View
{
   public interface IMessageDialogService
   {
      bool ShowModal(string title, string message, nint? owner = null, string okButtonText = null, string cancelButtonText = null);
   }
}
