/*
 * Duplicates a worksheet and returns the resulting copy.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IDuplicateWorksheet
{
Worksheet Duplicate( Worksheet worksheet );
}
}
