using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Caches one entity table whole: on first use the connection's cache database is brought up to
	/// date from the server (rows changed since the last stored LastModifiedDateTime; only while the
	/// connection is connected), then every row is read into memory. Lookups by code ignore ASCII
	/// case, as the tables' NOCASE unique keys do.
	/// </summary>
	internal abstract class CacheBase<TEntity> : ICache<string, TEntity>, IDisposable
		where TEntity : class, IEntityWithLastModifiedDateTime, new()
	{
		private readonly IAcumaticaConnection _connection;
		private readonly IRefreshCancellationManager _cancellationManager;
		private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
		private readonly AsyncSemaphoreLocker _ensureOnlyOneWarmsUp = new AsyncSemaphoreLocker();

		private Dictionary<string, TEntity> _entriesByKey = new Dictionary<string, TEntity>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<int, TEntity> _entriesByID = new Dictionary<int, TEntity>();
		private volatile bool _cacheWarm;
		private bool _isDisposed;

		protected CacheBase(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider)
		{
			_connection = connection;
			_cancellationManager = cancellationManager;
			_cacheDatabaseUpdater = cacheDatabaseUpdater;
			_connectionDatabaseProvider = connectionDatabaseProvider;
		}

		/// <summary>
		/// Set by caches whose codes are segmented: lookups then drop dashes, so "10-20" finds a stored
		/// "1020". Turned off at warmup as soon as a stored code contains a dash.
		/// </summary>
		public bool HasSegmentedKey { get; protected set; }

		/// <summary>
		/// When true, entries can also be looked up by the numeric ID that GetID returns.
		/// </summary>
		public virtual bool HasSurrogate => false;

		public BetweenMode BetweenMode => BetweenMode.WholeString;

		/// <summary>
		/// Empty until WarmupAsync has run.
		/// </summary>
		public ICollection<string> Keys => _entriesByKey.Keys;

		public ICollection<TEntity> Values => _entriesByKey.Values;

		public abstract string GetKey(TEntity entry);

		public virtual int GetID(TEntity entry)
		{
			throw new NotSupportedException();
		}

		public async Task<TEntity> GetAsync(int id)
		{
			if (!HasSurrogate)
				throw new NotSupportedException();

			await WarmupAsync();

			_entriesByID.TryGetValue(id, out TEntity entry);
			return entry;
		}

		/// <summary>
		/// Returns null for an unknown code.
		/// </summary>
		public async Task<TEntity> GetAsync(string key)
		{
			await WarmupAsync();

			if (HasSegmentedKey)
				key = key.Replace("-", "");

			_entriesByKey.TryGetValue(key, out TEntity entry);
			return entry;
		}

		/// <summary>
		/// Loads once per instance; concurrent first callers wait for the one load. A failed load
		/// leaves the cache cold, so the next call tries again.
		/// </summary>
		public virtual async Task WarmupAsync()
		{
			if (_cacheWarm)
				return;

			await _ensureOnlyOneWarmsUp.LockAsync(async () =>
			{
				// Check again inside the lock
				if (_cacheWarm)
					return;

				if (_connection.Status == ConnectionStatus.Connected)
					await _cacheDatabaseUpdater.UpdateCacheWithLastModifiedDateTime(typeof(TEntity), string.Empty, false);

				using (var db = _connectionDatabaseProvider.Create())
				{
					// Offline (or disconnected) the table stored by an earlier connected session is
					// used as it is.
					if (!db.TableExists(typeof(TEntity)))
						throw new OfflineCacheUnavailableException(typeof(TEntity).Name);

					var entriesByKey = new Dictionary<string, TEntity>(StringComparer.OrdinalIgnoreCase);
					var entriesByID = new Dictionary<int, TEntity>();

					foreach (var entry in db.Table<TEntity>())
					{
						var key = GetKey(entry);

						// A single dashed code turns off dash stripping for every lookup.
						if (HasSegmentedKey && key.Contains("-"))
							HasSegmentedKey = false;

						entriesByKey[key] = entry;

						if (HasSurrogate)
							entriesByID[GetID(entry)] = entry;
					}

					_entriesByKey = entriesByKey;
					_entriesByID = entriesByID;
					_cacheWarm = true;
				}
			}, _cancellationManager.Token);
		}

		public virtual void Dispose()
		{
			if (_isDisposed)
				return;

			_ensureOnlyOneWarmsUp.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}
}
