/*
 * Disposable source that gives save-in-progress both as a stream of bools and as a current
 * snapshot value.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IIsSaveInProgressObservable : IDisposable
    {
        IObservable<bool> IsSaveInProgress { get; }

        bool CurrentIsSaveInProgress { get; }
    }
}
