/*
 * Dialog view model that shows text with a two-way checkbox and a dismiss button label.
 */
namespace Talbevia.Reports.ExcelInterop.ViewModel
{
   public interface IMessageWithCheckboxViewModel : IBasicDialogViewModel
   {
      bool IsCheckboxChecked { get; set; }
      string Text { get; }
      string Title { get; }
      string CheckboxText { get; }
      string DismissButtonText { get; }
   }
}
