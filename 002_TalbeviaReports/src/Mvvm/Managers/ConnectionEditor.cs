using System;
using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Mvvm.Managers
{
    public class ConnectionEditor : IConnectionEditor
    {
        /// <summary>
        /// Carried from one dialog to the next, so the choice made in one login applies to the
        /// caller's later ones.
        /// </summary>
        public bool IsSamePasswordForAllTenants { get; set; }

        /// <summary>
        /// Shows the connection dialog over Excel; true means the connection was connected (or set
        /// to work offline) and took over the edited fields.
        /// </summary>
        public bool Show(ConnectionEditMode mode, AcumaticaConnection connection, IEnumerable<string> allConnectionNames)
        {
            var dialog = new View.ConnectionEditor();

            // Show dialog with right owner:
            var dialogEx = new System.Windows.Interop.WindowInteropHelper(dialog)
            {
                Owner = new IntPtr(Common.ExcelApplication.Hwnd)
            };

            // The mode is set before the connection, since it decides what setting the connection
            // starts.
            var viewModel = (IConnectionEditViewModel)dialog.DataContext;
            viewModel.Mode = mode;
            viewModel.AllConnectionNames = allConnectionNames;
            viewModel.UseSamePasswordForAllTenants = IsSamePasswordForAllTenants;
            viewModel.Connection = connection;

            var result = dialog.ShowDialog() == true;
            IsSamePasswordForAllTenants = viewModel.UseSamePasswordForAllTenants;
            return result;
        }
    }
}
