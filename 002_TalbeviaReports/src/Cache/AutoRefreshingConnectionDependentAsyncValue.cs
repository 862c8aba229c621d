/*
 * Wraps a connection-dependent cached value and adds a timer-driven background refresh. The
 * constructor builds the inner value from the options' cache and loader, and then starts a
 * background operation at the options' interval. Reads and force-clears pass straight to the inner
 * value, and disposing stops the background operation.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Cache
{
	public class AutoRefreshingConnectionDependentAsyncValue<TEntity> : ManagedDisposableBase, IAutoRefreshingConnectionDependentAsyncValue<TEntity>
		where TEntity : class
	{
		private readonly Options _options;
		private readonly IConnectionDependentAsyncValue<TEntity> _asyncValue;
		private readonly IAcumaticaConnection _connection;
		private readonly IBackgroundExceptionSwallowingAsyncOperation _backgroundRefreshOperation;

		public AutoRefreshingConnectionDependentAsyncValue(ConnectionDependentAsyncValue<TEntity>.Factory asyncValueFactory, IBackgroundExceptionSwallowingAsyncOperation.Factory backgroundOperationFactory, IAcumaticaConnection acumaticaConnection, IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled, Options options)
		{
			_options = options;
			_asyncValue = asyncValueFactory(_options.ValueCache, _options.GetValueAsync);
			_connection = acumaticaConnection;

			// On each refresh tick for a connected state and based on ShouldBackgroundRefreshAsync, refresh the cache.
			_backgroundRefreshOperation = backgroundOperationFactory(new BackgroundOperationOptions(_options.AutoRefreshInterval, async () =>
			{
				// The conditions are checked in order, so ShouldBackgroundRefreshAsync is only
				// awaited when background processing is enabled and the status is Connected;
				// Offline or any other status skips the tick.
				bool shouldRefreshCache = isBackgroundProcessingEnabled.Value && _connection.Status == ConnectionStatus.Connected;

				if (shouldRefreshCache)
					shouldRefreshCache = await _options.ShouldBackgroundRefreshAsync();

				if (shouldRefreshCache)
					await _asyncValue.RefreshCacheValueAsync();
			}));
		}

		/// <summary>
		/// Reads and background refreshes go through the same inner value, so they share its cache
		/// and locker.
		/// </summary>
		public Task<TEntity> GetAsync() => _asyncValue.GetAsync();

		protected override void OnDispose()
		{
			_backgroundRefreshOperation.Dispose();
		}

		public Task ForceClearAsync() => _asyncValue.ForceClearAsync();

		public class Options
		{
			public Options(IValueCache<TEntity> valueCache, Func<Task<TEntity>> getValueAsync, TimeSpan refreshInterval)
			{
				ValueCache = valueCache;
				GetValueAsync = getValueAsync;
				AutoRefreshInterval = refreshInterval;
			}

			public IValueCache<TEntity> ValueCache { get; }

			public Func<Task<TEntity>> GetValueAsync { get; }

			public TimeSpan AutoRefreshInterval { get; }

			/// <summary>
			/// The default predicate always returns true, so unless it is replaced every eligible
			/// tick reloads the value.
			/// </summary>
			public Func<Task<bool>> ShouldBackgroundRefreshAsync { get; set; } = () => Task.FromResult(true);
		}

		public delegate IAutoRefreshingConnectionDependentAsyncValue<TEntity> Factory(AutoRefreshingConnectionDependentAsyncValue<TEntity>.Options options);
	}
}
