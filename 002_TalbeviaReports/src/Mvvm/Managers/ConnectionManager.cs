using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Mvvm.Managers
{
    internal class ConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Shows the connection manager over Excel for the workbook's connections; the dialog
        /// saves them into the workbook itself when closed after a change.
        /// </summary>
        public void Show(ConnectionManagerMode mode, Workbook workbook)
        {
            var dialog = new View.ConnectionManager();

            // Show dialog with right owner:
            var dialogEx = new System.Windows.Interop.WindowInteropHelper(dialog)
            {
                Owner = new IntPtr(Common.ExcelApplication.Hwnd)
            };

            // The mode is set first, since assigning the workbook fills the list.
            var viewModel = (IConnectionManagerViewModel)dialog.DataContext;
            viewModel.Mode = mode;
            viewModel.Workbook = workbook;

            dialog.ShowDialog();
        }
    }
}
