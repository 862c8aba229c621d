/*
 * Two parameterless accessors, Get and Find, that return the active sheet as a Worksheet.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetActiveSheet
{
Worksheet GetActiveSheet( );
Worksheet FindActiveSheet( );
}
}
