/*
 * Derives a worksheet name for a workbook from a desired name, named as unique.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetUniqueWorksheetName
    {
        string Get(Workbook workbook, string desiredName);
    }
}
