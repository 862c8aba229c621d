/*
 * Disposable handle with no members of its own; its nested Factory delegate builds one from a
 * BackgroundOperationOptions value.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IBackgroundExceptionSwallowingAsyncOperation : IDisposable
    {
        public delegate IBackgroundExceptionSwallowingAsyncOperation Factory(BackgroundOperationOptions options);
    }
}
