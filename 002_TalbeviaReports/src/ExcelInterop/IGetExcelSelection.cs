/*
 * Read-only access to the current Excel selection as a Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetExcelSelection
{
Range Selection{ get; }
}
}
