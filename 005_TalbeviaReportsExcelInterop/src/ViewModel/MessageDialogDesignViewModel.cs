/*
 * Supplies fixed Latin title and message text and button captions for the message dialog at design
 * time, where its locator installs it. The OK command does nothing when executed.
 */
using GalaSoft.MvvmLight.Command;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public class MessageDialogDesignViewModel : BasicDialogDesignViewModel, IMessageDialogViewModel
    {
        public string Title => "De Finibus Bonorum et Malorum";
        public string Message => "Neque porro quisquam est, qui dolorem ipsum quia dolor sit amet, consectetur, adipisci velit, sed quia non numquam eius modi tempora incidunt ut labore et dolore magnam aliquam quaerat voluptatem. Ut enim ad minima veniam, quis nostrum exercitationem ullam corporis suscipit laboriosam, nisi ut aliquid ex ea commodi consequatur?";
        public string OkButtonText => "Ok";
        public string CancelButtonText => "Cancel";

        /// <summary>
        /// One command instance is created per view model and reused on every read.
        /// </summary>
        public System.Windows.Input.ICommand OkCommand { get; } = new RelayCommand(() => { });
    }
}
