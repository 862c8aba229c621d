/*
 * Options manager that ignores workbooks: loading, presetting and saving do nothing, and every
 * workbook name gets the same default options.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.NX.Tools.Stubs
{
    public class StubWorkbookOptionsManager : IWorkbookOptionsManager
    {
        /// <summary>
        /// One shared instance is returned for every workbook name, so all callers receive the same
        /// object.
        /// </summary>
        private static readonly WorkbookOptions _defaultOptions = new ();

        public void PresetOptionsFromLoadedWorkbook(Workbook workbook, string workbookNameAfterSave, Workbook sourceWorkbook)
        {
        }

        public void LoadOptionsFromWorkbook(Workbook workbook)
        {
        }

        public WorkbookOptions GetWorkbookOptions(string workbookName)
        {
            return _defaultOptions;
        }

        public void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options)
        {
        }
    }
}
