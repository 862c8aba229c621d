/*
 * Opens the connection manager for a workbook in the given mode.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Service
{
    internal interface IConnectionManager
    {
        void Show(ConnectionManagerMode mode, Workbook workbook);
    }
}
