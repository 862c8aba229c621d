/*
 * Dialog that shows a titled message, a checkbox with its own label and a dismiss button caption.
 */
namespace Talbevia.Reports.Service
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
