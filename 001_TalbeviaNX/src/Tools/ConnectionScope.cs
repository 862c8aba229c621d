/*
 * Gives one connection its own Autofac child lifetime scope with that connection registered as
 * both AcumaticaConnection and IAcumaticaConnection, so services resolved through Context receive
 * it. The scope also carries a thread-safe cache of function results keyed by call info. Disposing
 * it asynchronously disposes the child scope.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Autofac;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.NX.Tools
{
    internal sealed class ConnectionScope : ManagedAsyncDisposableBase, IConnectionScope
    {
        private readonly ILifetimeScope _context;

        public ConnectionScope(
            ILifetimeScope context,
            AcumaticaConnection connection,
            ConnectionScopedServicesBootstrappingBehavior bootstrappingBehavior)
        {
            _context = context.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(connection)
                    .As<AcumaticaConnection>()
                    .As<IAcumaticaConnection>();
            });
        }

        public IComponentContext Context => _context;

        public ConcurrentDictionary<FunctionCallInfo, object> FunctionResultCache { get; } = new ConcurrentDictionary<FunctionCallInfo, object>();

        public void ClearCacheIfNeeded()
        {
        }

        protected override async Task OnDisposeAsync()
        {
            // Only the child scope is disposed here; the parent lifetime scope passed to the
            // constructor stays alive.
            await _context.DisposeAsync();
        }
    }
}
