/*
 * Disposable IObservable of primary progress strings, kept separate from gentle progress.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

public interface IPrimaryProgressObservable: IDisposable
{
    IObservable<string> PrimaryProgress { get; }
}
