/*
 * Returns the Name objects of a workbook as a sequence.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetAllWorkbookNames
{
IEnumerable< Name > Get( Workbook workbook );
}
}
