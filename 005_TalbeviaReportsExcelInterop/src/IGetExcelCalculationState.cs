/*
 * Snapshot of the current calculation state, the single-value counterpart of
 * IExcelCalculationStateObservable.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetExcelCalculationState
{
    XlCalculationState CalculationState { get; }
}
