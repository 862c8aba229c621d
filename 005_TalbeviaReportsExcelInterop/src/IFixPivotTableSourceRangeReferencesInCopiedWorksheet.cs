/*
 * After worksheets are copied between workbooks, FixAsync adjusts pivot table source references,
 * limited to the given tabs when they are not null. The helpers convert formulas to A1 style,
 * check source headers for unsupported symbols and detect named-range references.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop;

public interface IFixPivotTableSourceRangeReferencesInCopiedWorksheet
{
    Task FixAsync(
        Workbook sourceWorkbook,
        Workbook destinationWorkbook,
        IReadOnlyCollection<string> tabs = null);

    string ConvertFormulaToA1StyleIfNeeded(string formula);

    void CheckHasAnyPivotTableSourcingFromHeaderWithUnsupportedSymbols(Workbook sourceWorkbook);

    bool IsNamedRangeReference(string rangeNameOrReference);
}
