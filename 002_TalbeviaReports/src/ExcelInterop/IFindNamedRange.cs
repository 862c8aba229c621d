/*
 * Resolves named ranges to Range objects at worksheet or workbook scope, offering Find and Get
 * methods with identical signatures for each scope.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IFindNamedRange
{
Range FindSingleWorksheetScoped( Worksheet worksheet , string name );
Range FindSingleWorkbookScoped( Workbook workbook , string name );
Range GetSingleWorkbookScoped( Workbook workbook , string name );
Range GetSingleWorksheetScoped( Worksheet worksheet , string name );
}
}
