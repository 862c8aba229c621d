/*
 * Read-only access to the Excel Application object.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetExcelApplication
{
Application Application { get; }
}
}
