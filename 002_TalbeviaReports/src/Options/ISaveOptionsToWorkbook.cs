/*
 * Writes a workbook options object into the given Excel interop workbook.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Options
{
    public interface ISaveOptionsToWorkbook
    {
        void SaveOptionsToWorkbook(Workbook workbook, WorkbookOptions options);
    }

}
