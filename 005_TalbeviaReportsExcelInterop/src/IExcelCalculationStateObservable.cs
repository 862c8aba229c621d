/*
 * Stream of XlCalculationState values; unlike the sibling observables, this one is not disposable.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IExcelCalculationStateObservable
{
    IObservable<XlCalculationState> CalculationState { get; }
}
