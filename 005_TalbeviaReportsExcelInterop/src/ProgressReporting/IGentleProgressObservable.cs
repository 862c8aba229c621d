/*
 * Disposable IObservable of gentle progress strings, kept separate from primary progress.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

public interface IGentleProgressObservable: IDisposable
{
    IObservable<string> GentleProgress { get; }
}
