using System.Collections.Concurrent;
using System.Threading.Tasks;
using Autofac;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection
{
    /// <summary>
    /// The connection's child lifetime scope, in which the connection is registered, so the
    /// per-connection services resolved through Context are this connection's own. It also keeps
    /// the results of the worksheet functions computed on the connection.
    /// </summary>
    public sealed class ConnectionScope : ManagedAsyncDisposableBase, IConnectionScope
    {
        private readonly ILifetimeScope _context;

        public ConnectionScope(ILifetimeScope context, AcumaticaConnection connection)
        {
            // The child scope is disposed with this scope, never the parent one.
            _context = context.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(connection)
                    .As<AcumaticaConnection>()
                    .As<IAcumaticaConnection>();
            });
        }

        public IComponentContext Context => _context;

        public ConcurrentDictionary<FunctionCallInfo, object> FunctionResultCache { get; } = new ConcurrentDictionary<FunctionCallInfo, object>();

        public void ClearCache()
        {
            FunctionResultCache.Clear();
        }

        /// <summary>
        /// This scope keeps function results, so clearing is always needed.
        /// </summary>
        public void ClearCacheIfNeeded()
        {
            ClearCache();
        }

        protected override async Task OnDisposeAsync()
        {
            FunctionResultCache.Clear();
            await _context.DisposeAsync();
        }
    }
}
