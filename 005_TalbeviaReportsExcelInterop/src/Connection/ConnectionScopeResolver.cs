/*
 * Resolves services from per-connection Autofac scopes. Resolve uses the pooled scope from
 * IGetConnectionScope, so repeated calls for one connection resolve from the same scope.
 * ResolveWithoutCaching builds a fresh, non-bootstrapped scope from the root container on every
 * call and returns it paired with the service; that scope never enters the ConnectionScopeManager
 * pool, so ClearAllScopesAsync and RemoveAndDisposeScopeIfNeededAsync never reach it.
 */
using Autofac;
using Autofac.Core;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <summary>
	/// Resolves services using connection scope.
	/// </summary>
	public class ConnectionScopeResolver : IConnectionScopeResolver
	{
		private readonly IGetConnectionScope _getConnectionScope;

		/// <inheritdoc />
		public ConnectionScopeResolver(IGetConnectionScope getConnectionScope)
		{
			_getConnectionScope = getConnectionScope;
		}

		/// <inheritdoc />
		public TService Resolve<TService>(IAcumaticaConnection connection, params Parameter[] parameters)
		{
			var context = _getConnectionScope.GetConnectionScope(connection).Context;
			return context.Resolve<TService>(parameters);
		}

		/// <inheritdoc />
		public IAsyncDisposableOf<TService> ResolveWithoutCaching<TService>(IAcumaticaConnection connection, params Parameter[] parameters)
		{
			var scope = ServiceLocator.Container.Resolve<IConnectionScope>(
				TypedParameter.From(connection as AcumaticaConnection),
				TypedParameter.From(ConnectionScopedServicesBootstrappingBehavior.DoNotBootstrap)
			);

			var service = scope.Context.Resolve<TService>(parameters);
			return new AsyncDisposableOf<TService>(scope, service);
		}
	}
}
