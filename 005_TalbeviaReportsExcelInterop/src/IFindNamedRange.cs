/*
 * Resolves a name to a Range in worksheet or workbook scope; each scope has both a Find and a Get
 * method with identical signatures.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IFindNamedRange
    {
        Range FindSingleWorksheetScoped(Worksheet worksheet, string name);

        Range FindSingleWorkbookScoped(Workbook workbook, string name);

        Range GetSingleWorkbookScoped(Workbook workbook, string name);

        Range GetSingleWorksheetScoped(Worksheet worksheet, string name);
    }
}
