/*
 * Sets a worksheet's name from a possibly unsafe candidate string, with its workbook passed
 * alongside.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface ISafeSetWorksheetName
{
void SafeSetName( Workbook workbook, Worksheet worksheet , string unsafeName );
}
}
