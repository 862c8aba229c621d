/*
 * Disposable holder of a cancellation token, with a method that triggers the cancellation.
 */
using System;
using System.Threading;

namespace Talbevia.Reports.Service
{
    public interface ICancellationManager : IDisposable
    {
        CancellationToken Token { get; }
        void Cancel();
    }
}
