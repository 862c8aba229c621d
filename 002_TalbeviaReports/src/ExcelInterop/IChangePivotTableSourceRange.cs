/*
 * Points a pivot table at a new source given as a range reference string.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IChangePivotTableSourceRange
{
void Change( PivotTable pivotTable , string rangeReference );
}
}
