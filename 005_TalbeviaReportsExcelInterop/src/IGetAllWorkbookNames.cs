/*
 * Enumerates the Excel Name objects of a workbook, returned as an IEnumerable, so callers can only
 * enumerate them.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetAllWorkbookNames
{
    IEnumerable<Microsoft.Office.Interop.Excel.Name> Get(Workbook workbook);
}
