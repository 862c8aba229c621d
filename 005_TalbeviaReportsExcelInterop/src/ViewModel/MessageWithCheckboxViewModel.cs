/*
 * Checkbox message dialog model: its texts and help address are fixed at construction, and its
 * checkbox state notifies bindings when it changes.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public class MessageWithCheckboxViewModel : BasicDialogViewModel, IMessageWithCheckboxViewModel
    {
        /// <summary>
        /// Autofac delegate factory: calling it resolves the view model and passes these arguments
        /// to the matching constructor parameters. Their names and types must stay in line with the
        /// constructor.
        /// </summary>
        public delegate IMessageWithCheckboxViewModel Factory(
            string title, string text, string checkboxText, string dismissButtonText, string helpUri);
        
        private readonly string _helpUri;
        private bool _isCheckboxChecked;

        public MessageWithCheckboxViewModel(string title, string text, string checkboxText, string dismissButtonText, string helpUri)
        {
            Title = title;
            Text = text;
            CheckboxText = checkboxText;
            DismissButtonText = dismissButtonText;
            _helpUri = helpUri;
        }

        public override string HelpUrl => _helpUri;

        public bool IsCheckboxChecked
        {
            get { return _isCheckboxChecked; }
            // Set raises a property change only when the value actually differs.
            set { Set(() => IsCheckboxChecked, ref _isCheckboxChecked, value); }
        }

        public string Text { get; }
        
        public string Title { get; }

        public string CheckboxText { get; }

        public string DismissButtonText { get; }
    }
}
