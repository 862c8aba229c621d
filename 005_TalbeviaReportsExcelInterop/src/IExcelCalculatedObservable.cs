/*
 * Disposable stream that emits a Unit each time Excel reports a calculation.
 */
using System;
using System.Reactive;

namespace Talbevia.Reports.ExcelInterop;

public interface IExcelCalculatedObservable: IDisposable
{
    IObservable<Unit> Calculated { get; }
}
