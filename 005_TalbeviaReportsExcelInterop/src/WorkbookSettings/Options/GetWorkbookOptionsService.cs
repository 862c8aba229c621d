/*
 * Finds the option set for a workbook, either by its name or by a cell range. For a range, it
 * takes the name of the workbook that owns the range's worksheet and passes the lookup to the
 * injected options manager.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings.Options
{
    public class GetWorkbookOptionsService : IGetWorkbookOptions
    {
        private readonly IWorkbookOptionsManager _workbookOptionsManager;

        public GetWorkbookOptionsService(IWorkbookOptionsManager workbookOptionsManager)
        {
            _workbookOptionsManager = workbookOptionsManager;
        }

        public WorkbookOptions GetWorkbookOptions(Range range)
        {
            // A worksheet's Parent is its workbook, so the lookup key is that workbook's name.
            return GetWorkbookOptions(range.Worksheet.Parent.Name);
        }

        public WorkbookOptions GetWorkbookOptions(string workbookName)
        {
            return _workbookOptionsManager.GetWorkbookOptions(workbookName);
        }
    }
}
