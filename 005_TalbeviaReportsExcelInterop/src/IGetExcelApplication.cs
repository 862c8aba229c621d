/*
 * Holds the Excel Application object; because of the setter, any holder can replace it.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetExcelApplication
    {
        Application Application { get; set; }
    }
}
