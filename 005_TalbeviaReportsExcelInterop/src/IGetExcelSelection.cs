/*
 * Exposes the current selection Range and checks whether any selected cell contains one of the
 * named formulas.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetExcelSelection
{
    Range Selection { get; }

    bool HasAnyCellsInSelectionContainingOneOfFormulas(IReadOnlyList<string> formulaNames);
}
