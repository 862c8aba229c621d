/*
 * Locates a worksheet in a workbook by name through Find or Get, or by integer index through Get.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IFindWorksheet
{
Worksheet Find( Workbook workbook , string name );
Worksheet Get( Workbook workbook , string name );
Worksheet Get( Workbook workbook , int index );
}
}
