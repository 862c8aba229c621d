/*
 * Lets the user pick a folder and writes the chosen path into Excel's active cell. Insert first
 * checks that it runs on the main thread, then asks the folder picker for a path, and changes the
 * cell only when a path comes back.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class InsertFolderPathIntoActiveCellService : IInsertFolderPathIntoActiveCellService
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ISelectFolderPath _selectFolderPath;

        public InsertFolderPathIntoActiveCellService(
            IMainThreadAssert mainThreadAssert,
            IGetExcelApplication getExcelApplication,
            ISelectFolderPath selectFolderPath)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
            _selectFolderPath = selectFolderPath;
        }

        public void Insert()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            string? directory = _selectFolderPath.SelectFolderPath();
            // A null path means the picker was cancelled, so the active cell keeps its previous
            // value.
            if (directory == null)
            {
                // Cancelled.
                return;
            }

            _getExcelApplication.Application.ActiveCell.Value = directory;
        }
    }
}
