/*
 * Shows the key-fields editor modally, owned by the window handle from
 * Common.ExcelApplication.Hwnd. It loads the candidates, current key fields and inquiry name into
 * the dialog's view model, then returns the edited names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Talbevia.Reports.Service;
using Talbevia.Reports.ViewModel;

namespace Talbevia.Reports.Mvvm.Managers
{
    public class GIKeyFieldsEditor : IGIKeyFieldsEditor
    {
        public string[] Show(IEnumerable<KeyFieldsItemViewModel> allCandidates, string[] currentKeyFields, string giName)
        {
            var dialog = new View.GIKeyFieldsEditor();

            // Show dialog with right owner:
            var dialogEx = new System.Windows.Interop.WindowInteropHelper(dialog)
            {
                Owner = new IntPtr(Common.ExcelApplication.Hwnd)
            };

            // Configure editor
            var vm = (IGIKeyFieldsViewModel)dialog.DataContext;

            try
            {
                vm.Load(allCandidates, currentKeyFields, giName);
                // Returns the names in the view model's list only when the dialog ends with true.
                // Cancel or close yields null.
                return dialog.ShowDialog() == true ? vm.KeyFieldItems.Select(k => k.Name).ToArray() : null;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
