/*
 * Streams Excel calculation state as an observable of XlCalculationState.
 */
using System;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IExcelCalculationStateObservable
{
IObservable< XlCalculationState > CalculationState { get; }
}
}
