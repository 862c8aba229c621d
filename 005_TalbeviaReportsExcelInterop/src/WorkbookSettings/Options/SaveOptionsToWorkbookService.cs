/*
 * Writes an option set into a given workbook by passing both straight to the injected options
 * manager. It adds no checks or state of its own.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings.Options
{
    public class SaveOptionsToWorkbookService : ISaveOptionsToWorkbook
    {
        private readonly IWorkbookOptionsManager _workbookOptionsManager;

        public SaveOptionsToWorkbookService(IWorkbookOptionsManager workbookOptionsManager)
        {
            _workbookOptionsManager = workbookOptionsManager;
        }

        public void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options)
        {
            _workbookOptionsManager.SaveOptionsToWorkbook(workbook, options);
        }
    }
}
