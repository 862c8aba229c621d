/*
 * Disposable owner of a CancellationToken, with a Cancel call that signals cancellation of a
 * refresh.
 */
using System;
using System.Threading;

namespace Talbevia.Reports.ExcelInterop.Refresh;

public interface IRefreshCancellationManager : IDisposable
{
    CancellationToken Token { get; }

    void Cancel();
}
