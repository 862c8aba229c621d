/*
 * TryActivate takes a Workbook and returns nothing, so callers get no success result.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IActivate
{
    void TryActivate(Workbook workbook);
}
