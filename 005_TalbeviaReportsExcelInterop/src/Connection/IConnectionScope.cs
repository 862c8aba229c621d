using System.Collections.Concurrent;
using System;
using Autofac;

namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IConnectionScope : IAsyncDisposable
{
    /// <summary>
    /// Container of the services scoped to this connection.
    /// </summary>
    IComponentContext Context { get; }
    /// <summary>
    /// Clears cached state only when the scope asks for it.
    /// </summary>
    void ClearCacheIfNeeded();
    /// <summary>
    /// Function results are keyed by call info, so an identical call repeated on the same
    /// connection reuses the stored result.
    /// </summary>
    ConcurrentDictionary<FunctionCallInfo, object> FunctionResultCache { get; }
}
