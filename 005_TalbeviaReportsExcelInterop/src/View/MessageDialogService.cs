/*
 * Builds a message dialog view model from a title and message, fills in any missing button
 * captions from the resource strings, and hands it to the dialog service to show modally as a
 * MessageDialog.
 */
using System;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.View
{
    public class MessageDialogService : IMessageDialogService
    {
        private readonly IShowDialog _showDialog;

        public MessageDialogService(IShowDialog showDialog)
        {
            _showDialog = showDialog;
        }
        
        public bool ShowModal(string title, string message, IntPtr? owner = null, string okButtonText = null, string cancelButtonText = null)
        {
            var viewModel = new MessageDialogViewModel(title, message, okButtonText ?? Resources.OK, cancelButtonText ?? Resources.Cancel) { Owner = owner };
            // Returns whatever the dialog service reports once the modal dialog has closed.
            return _showDialog.ShowModal<MessageDialog, IMessageDialogViewModel>(viewModel);
        }
    }
}
