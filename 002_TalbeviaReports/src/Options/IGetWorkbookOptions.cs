/*
 * Returns the options of a workbook identified by its name.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Options
{
    public interface IGetWorkbookOptions
    {
        WorkbookOptions GetWorkbookOptions(string workbookName);
    }
}
