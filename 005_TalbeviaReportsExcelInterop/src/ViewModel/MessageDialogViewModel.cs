/*
 * Message dialog view model whose title, message and button captions are fixed at construction. OK
 * sets DialogResult to true.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public class MessageDialogViewModel : BasicDialogViewModel, IMessageDialogViewModel
    {
        public MessageDialogViewModel(string title, string message, string okButtonText, string cancelButtonText)
        {
            Title = title;
            Message = message;
            OkButtonText = okButtonText;
            CancelButtonText = cancelButtonText;
        }

        public string Title { get; }

        public string Message { get; }

        public string OkButtonText { get; }
        
        public string CancelButtonText { get; }

        public ICommand OkCommand
        {
            // A new command is created on each read of this property, and every one of them sets
            // DialogResult to true when run.
            get { return new RelayCommand(() => DialogResult = true); }
        }

        public override string HelpUrl => "Unused";
    }
}
