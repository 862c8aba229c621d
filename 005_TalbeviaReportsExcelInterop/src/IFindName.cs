/*
 * Looks up Excel Name objects in a workbook or a worksheet, either several at once or a single
 * one. The lookups split by whether a name is scoped to the workbook, to a worksheet or to either.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IFindName
    {
        /// <summary>
        /// Because names is a params array, callers may pass any number of names, including none.
        /// </summary>
        IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAllWorkbookScoped(Workbook workbook, params string[] names);

        /// <summary>
        /// FindAll takes a Workbook with no scope qualifier, unlike the two scoped variants.
        /// </summary>
        IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAll(Workbook workbook, params string[] names);

        IEnumerable<Microsoft.Office.Interop.Excel.Name> FindAllWorksheetScoped(Worksheet worksheet, params string[] names);

        Microsoft.Office.Interop.Excel.Name FindSingle(Workbook workbook, string desiredName);

        Microsoft.Office.Interop.Excel.Name FindSingleWorksheetScoped(Worksheet worksheet, string name);

        Microsoft.Office.Interop.Excel.Name FindSingleWorkbookScoped(Workbook workbook, string name);
    }
}
