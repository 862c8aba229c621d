/*
 * Stream of Unit values for calculations; unlike IExcelCalculatedObservable, it is not disposable.
 */
using System;
using System.Reactive;

namespace Talbevia.Reports.ExcelInterop;

public interface ISafeExcelCalculatedObservable
{
    IObservable<Unit> Calculated { get; }
}
