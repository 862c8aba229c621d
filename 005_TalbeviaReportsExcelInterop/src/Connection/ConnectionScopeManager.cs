using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Autofac;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <summary>
	/// Manages a pool of connection scopes.
	/// </summary>
	public class ConnectionScopeManager
	{
		/// <summary>
		/// Static, so every caller in the process shares one scope per connection identifier.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Lazy<IConnectionScope>> _scopes = new ConcurrentDictionary<string, Lazy<IConnectionScope>>();

		/// <summary>
		/// Gets an instance of a connection scope using the specified connection and bootstrapping behavior.
		/// </summary>
		/// <param name="connection">A connection to get the connection scope for.</param>
		/// <param name="bootstrappingBehavior">Behavior of initialing new connection scope.</param>
		/// <returns>A connection scope.</returns>
		public static IConnectionScope GetConnectionScope(IAcumaticaConnection connection, ConnectionScopedServicesBootstrappingBehavior bootstrappingBehavior = ConnectionScopedServicesBootstrappingBehavior.Boostrap)
		{
			if (connection == null)
			{
				throw new ArgumentNullException(nameof(connection));
			}

			// Lazy makes GetOrAdd create at most one scope per identifier even when threads race,
			// because only the stored Lazy's Value is ever evaluated. The scope captures the first
			// caller's connection and bootstrapping behavior; later calls with the same identifier
			// get that scope whatever they pass.
			return _scopes.GetOrAdd(connection.Identifier, _ => new Lazy<IConnectionScope>(() => ServiceLocator.Container.Resolve<IConnectionScope>(
					TypedParameter.From(connection as AcumaticaConnection),
					TypedParameter.From(bootstrappingBehavior)
				)))
				.Value;
		}
		
		/// <summary>
		/// Removes and disposes all scopes added to the pool.
		/// </summary>
		public static async Task ClearAllScopesAsync()
		{
			// The key snapshot is enumerated while entries are removed, which the concurrent
			// dictionary allows.
			foreach (var identifier in _scopes.Keys)
			{
				await RemoveAndDisposeScopeIfNeededAsync(identifier);
			}
		}

		/// <summary>
		/// Removes and disposes of the scope if connection scope with connection identifier was created previously.
		/// </summary>
		public static async Task RemoveAndDisposeScopeIfNeededAsync(string connectionIdentifier)
		{
			_scopes.TryRemove(connectionIdentifier, out var scope);

			// A Lazy that was never evaluated holds no scope, so nothing needs disposing; an
			// unknown identifier removes nothing.
			if (scope?.IsValueCreated == true)
			{
				await scope.Value.DisposeAsync();
			}
		}
	}
}
