/*
 * Disposable source that gives calculation-in-progress both as a current bool and as a stream.
 */
using System;

namespace Talbevia.Reports.ExcelInterop;

public interface IIsCalculationInProgressObservable : IDisposable
{
    bool CurrentIsCalculationInProgress { get; }

    IObservable<bool> IsCalculationInProgress { get; }
}
