/*
 * Contract to copy a source workbook to a destination path and password when needed, and to clean
 * up that destination.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.NX.Tools
{
    public interface IWorkbookScopedStorageManager
    {
        void CleanUp(string destinationWorkbookPath, string destinationWorkbookPassword);

        void CopyIfNeeded(
            Workbook sourceWorkbook,
            string destinationWorkbookPath,
            string destinationWorkbookPassword
        );
    }
}
