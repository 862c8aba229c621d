/*
 * Disposable save-in-progress flag, readable both as a current value and as an observable stream.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface IIsSaveInProgressObservable : IDisposable
{
IObservable< bool > IsSaveInProgress { get; }
bool CurrentIsSaveInProgress{ get; }
}
}
