/*
 * Holds one value produced by a supplied async loader and kept in an IValueCache, and gates reads
 * on the connection state. GetAsync prefers the cached value and loads only on a miss while not
 * Offline. RefreshCacheValueAsync replaces the cached value and ForceClearAsync clears it, both
 * through the same locker that GetAsync loads through.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Cache
{
	public class ConnectionDependentAsyncValue<TEntity> : ManagedDisposableBase, IConnectionDependentAsyncValue<TEntity>
		where TEntity : class
	{
		private readonly IAsyncConditionalLocker _asyncConditionalLocker;
		private readonly IAcumaticaConnection _connection;
		private readonly IValueCache<TEntity> _cache;
		private readonly Func<Task<TEntity>> _getValueAsync;

		public ConnectionDependentAsyncValue(IAsyncConditionalLocker asyncConditionalLocker, IAcumaticaConnection acumaticaConnection, IValueCache<TEntity> valueCache, Func<Task<TEntity>> getValueAsync)
		{
			_asyncConditionalLocker = asyncConditionalLocker;
			_connection = acumaticaConnection;
			_cache = valueCache;
			_getValueAsync = getValueAsync;
		}

		// Validates connection => If cached value is available, return it => If offline, throw NoRelevantCachedDataForOfflineConnectionException => Lock and get the value from the API.
		public async Task<TEntity> GetAsync()
		{
			_connection.EnsureNotDisconnected();

			if (_cache.TryGet() is TEntity cachedValue)
				return cachedValue;

			if (_connection.Status == ConnectionStatus.Offline)
				throw new NoRelevantCachedDataForOfflineConnectionException(_connection);

			// The empty-cache test is passed as the condition for the load instead of relying only
			// on the check above.
			await _asyncConditionalLocker.LockAndExecuteIfAsync(() => _cache.TryGet() is null, async () => _cache.Store(await _getValueAsync()));

			// If the cache is still empty afterwards, for instance because the loader returned
			// null, the value is loaded again directly and is not stored.
			return _cache.TryGet() ?? await _getValueAsync();
		}

		public async Task RefreshCacheValueAsync()
		{
			await _asyncConditionalLocker.LockUnconditionallyAsync(async () => _cache.Store(await _getValueAsync()));
		}

		public async Task ForceClearAsync()
		{
			await _asyncConditionalLocker.LockUnconditionallyAsync(() =>
			{
				// Storing null empties the cache, so the next GetAsync loads again, or throws when
				// Offline.
				_cache.Store(null);
				return Task.CompletedTask;
			});
		}

		protected override void OnDispose()
		{
			_asyncConditionalLocker.Dispose();
		}

		public delegate IConnectionDependentAsyncValue<TEntity> Factory(IValueCache<TEntity> valueCache, Func<Task<TEntity>> getValueAsync);
	}
}
