/*
 * Disposable operation with a nested factory delegate that builds one from background operation
 * options.
 */
using System;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IBackgroundExceptionSwallowingAsyncOperation : IDisposable
    {
        delegate IBackgroundExceptionSwallowingAsyncOperation Factory(BackgroundOperationOptions options);
    }
}
