/*
 * Synchronous read of the calculation state; IExcelCalculationStateObservable streams it instead.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetExcelCalculationState
{
XlCalculationState CalculationState { get; }
}
}
