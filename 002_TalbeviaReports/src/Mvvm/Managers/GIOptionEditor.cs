/*
 * Opens the inquiry option editor for one item and copies the edited settings back when the user
 * confirms. The dialog and its view model are built on the UI dispatcher, the data is loaded
 * asynchronously, and the modal dialog is then shown on the UI dispatcher again. Load failures
 * other than a missing metadata entity are reported through the message-box handler and count as
 * not saved.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Exceptions;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Service;
using Talbevia.Reports.View;

namespace Talbevia.Reports.Mvvm.Managers
{
    internal class GIOptionEditor : IGIOptionEditor
    {
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly IWasGIOptionItemViewModelModifiedService _wasGIOptionItemViewModelModifiedService;

        public GIOptionEditor(IMessageBoxErrorHandler messageBoxErrorHandler, IWasGIOptionItemViewModelModifiedService wasGIOptionItemViewModelModifiedService)
        {
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _wasGIOptionItemViewModelModifiedService = wasGIOptionItemViewModelModifiedService;
        }

        public async Task<bool> ShowAsync(IGIOptionItemViewModel giOptionViewModel)
        {
            IGIOptionEditorViewModel editorViewModel = null;
            // Created inside UIDispatcher.Invoke so the window belongs to the UI thread. The view
            // model leaves through the closure because Invoke returns only the window.
            Window dialog = DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                var editorDialog = new GIOptionsEditor();
                var dialogEx = new System.Windows.Interop.WindowInteropHelper(editorDialog)
                {
                    Owner = new IntPtr(Common.ExcelApplication.Hwnd)
                };

                editorViewModel = (IGIOptionEditorViewModel)editorDialog.DataContext;
                return editorDialog;
            });

            try
            {
                await editorViewModel.LoadDataAsync(giOptionViewModel);
            }
            catch (MetadataEntityNotFoundException)
            {
                // A missing metadata entity reaches the caller instead of being shown here.
                throw;
            }
            catch (Exception exc)
            {
                _messageBoxErrorHandler.HandleIfNeeded(exc, null);
                return false;
            }

            return DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                if (dialog.ShowDialog() == true)
                {
                    // IsModified is computed before KeyFields and the other settings are
                    // overwritten, so the service receives the item's pre-edit values together
                    // with the editor's.
                    giOptionViewModel.IsModified = _wasGIOptionItemViewModelModifiedService.WasItemViewModelModified(giOptionViewModel, editorViewModel);
                    giOptionViewModel.KeyFields = editorViewModel.KeyFields;
                    giOptionViewModel.RefreshMode = editorViewModel.RefreshMode;
                    giOptionViewModel.SmartRefreshField = editorViewModel.SmartRefreshField;
                    giOptionViewModel.ShouldLoadEntireInquiryAndFilterLocally = editorViewModel.ShouldLoadEntireInquiryAndFilterLocally;
                    return true;
                }

                return false;
            });
        }
    }
}
