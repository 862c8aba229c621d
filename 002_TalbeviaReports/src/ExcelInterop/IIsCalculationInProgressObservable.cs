/*
 * Disposable calculation-in-progress flag, readable both as a current value and as an observable.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface IIsCalculationInProgressObservable : IDisposable
{
bool CurrentIsCalculationInProgress{ get; }
IObservable< bool > IsCalculationInProgress { get; }
}
}
