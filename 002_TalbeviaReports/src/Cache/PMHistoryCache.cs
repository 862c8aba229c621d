/*
 * Provides a base for caches that group period-keyed rows under a composite key, plus
 * PMHistoryCache, which fills it with PMHistory rows one project at a time. Warmup(projectID)
 * takes a semaphore and re-checks the loaded set. While connected, it refreshes the local table
 * once through UpdateCacheWithTimestamp; offline, it throws OfflineCacheUnavailableException if
 * the table is missing. It then indexes that project's rows by branch, project, task, cost code,
 * account group and inventory, and records zero-filled HistorySegments keys. GetAsync(key) only
 * reads the shared dictionary, so it returns null for projects not yet warmed up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
    using Talbevia.Reports.Database;

    /// <summary>
    /// Subclasses write into the protected _cache and HistorySegments. The base only serves reads,
    /// and it rejects integer-ID lookups, ID extraction and interface-level Values with
    /// NotSupportedException.
    /// </summary>
    internal abstract class HistoryCacheBase<TKey, TValue> : ICache<TKey, ImmutableDictionary<string, TValue>>
        where TValue : IEntityWithTimestamp, new()
    {
        public abstract Task WarmupAsync();

        public Task<ImmutableDictionary<string, TValue>> GetAsync(int id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for a key that no warm-up has stored; it never loads data itself.
        /// </summary>
        public virtual Task<ImmutableDictionary<string, TValue>> GetAsync(TKey key)
        {
            _cache.TryGetValue(key, out ImmutableDictionary<string, TValue> result);
            return Task.FromResult(result);
        }

        public ICollection<TKey> Keys => _cache.Keys;
        public ICollection<ImmutableDictionary<string, TValue>> Values => _cache.Values;

        /// <summary>
        /// Get-only virtual auto-properties with no initializer, so both are false unless a
        /// subclass overrides them; PMHistoryCache does not.
        /// </summary>
        public virtual bool HasSegmentedKey { get; }
        public virtual bool HasSurrogate { get; }
        public BetweenMode BetweenMode => BetweenMode.WholeString;
        ICollection<ImmutableDictionary<string, TValue>> ICache<TKey, ImmutableDictionary<string, TValue>>.Values => throw new NotSupportedException();

        public virtual int GetID(TValue entry)
        {
            throw new NotSupportedException();
        }

        protected ConcurrentDictionary<TKey, ImmutableDictionary<string, TValue>> _cache =
            new ConcurrentDictionary<TKey, ImmutableDictionary<string, TValue>>();

        public HashSet<TKey> HistorySegments { get; } = new HashSet<TKey>();

    }

	internal class PMHistoryCache : HistoryCacheBase<PMHistoryKey, PMHistory>, IDisposable
	{
		private bool _isDisposed;

		private IAcumaticaConnection _connection;
		private readonly IRefreshCancellationManager _cancellationManager;
		private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
		private bool _dbRefreshed;

		private readonly AsyncSemaphoreLocker _ensureOnlyOneWarmsUpSemaphore = new AsyncSemaphoreLocker();

		/// <summary>
		/// Stores all projectIDs for which any PMHistory was already loaded into the cache
		/// </summary>
		private HashSet<int> _projectsLoaded = new HashSet<int>();

		public PMHistoryCache(IAcumaticaConnection connection,
			IRefreshCancellationManager cancellationManager,
			ICacheDatabaseUpdater cacheDatabaseUpdater,
			IConnectionDatabaseProvider connectionDatabaseProvider)
		{
			_connection = connection;
			_cancellationManager = cancellationManager;
			_cacheDatabaseUpdater = cacheDatabaseUpdater;
			_connectionDatabaseProvider = connectionDatabaseProvider;
		}

		/// <summary>
		/// Parameterless warm-up always throws; callers must use Warmup(projectID) instead.
		/// </summary>
		public override Task WarmupAsync()
		{
			throw new Exception($"{nameof(PMHistoryCache)} warmup can only be performed per project.");
		}

		public async Task Warmup(int projectID)
		{
			// Fast path: a project that is already loaded returns without taking the semaphore.
			if (_projectsLoaded.Contains(projectID))
			{
				return;
			}

			await _ensureOnlyOneWarmsUpSemaphore.LockAsync(async () =>
			{
				// Check again inside the lock
				if (_projectsLoaded.Contains(projectID))
				{
					return;
				}

				using (var db = _connectionDatabaseProvider.Create())
				{
					if (_connection.Status == ConnectionStatus.Connected)
					{
						if (!_dbRefreshed)
						{
							// Refreshes through the timestamp-based updater with a null final
							// argument, once per instance. _dbRefreshed is set only after the
							// await completes, so a failure is retried on the next warm-up.
							await UpdateCacheWithTimestamp<PMHistory>();
							_dbRefreshed = true;
						}
					}
					else if (!db.TableExists(typeof(PMHistory)))
						throw new OfflineCacheUnavailableException(typeof(PMHistory).Name);

					var rows = db.Table<PMHistory>().Where(h => h.ProjectID == projectID);

					foreach (var row in rows)
					{
						PMHistoryKey key = new PMHistoryKey(
							row.BranchID, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, row.InventoryID);

						// Rotates FinPeriodID by moving its first two characters to the end, so
						// "032024" becomes "202403". A value shorter than two characters makes
						// Substring throw.
						string yymm = row.FinPeriodID.Substring(2) + row.FinPeriodID.Substring(0, 2);

						if (_cache.TryGetValue(key, out ImmutableDictionary<string, PMHistory> existing))
						{
							// Periods of the same key accumulate; a repeated key and period
							// replaces the earlier row.
							_cache[key] = existing.SetItem(yymm, row);
						}
						else
						{
							_cache.GetOrAdd(key, ImmutableDictionary<string, PMHistory>.Empty.SetItem(yymm, row));
						}

						// Add all possible history segments per project
						// AccountGroupID, Project 1 - CostCodeID, Project 1 - TaskID|InventoryID
						// (the first two are handled in the HistoricalAccountGroupValues and HistoricalCostCodeValues methods respectively)
						// to handle zeroes in those fields when sending a Union query to AC for EmployeeProjectRevenue table
						HistorySegments.Add(new PMHistoryKey(row.BranchID, 0, 0, 0, 0, 0));
						// With the line above, each row adds five keys that keep BranchID and fill
						// progressively more fields, with InventoryID always 0. Branch 1, group 7,
						// cost code 9, project 4 and task 5 give (1,0,0,0,0,0) through
						// (1,4,5,9,7,0).
						HistorySegments.Add(new PMHistoryKey(row.BranchID, 0, 0, 0, row.AccountGroupID, 0));
						HistorySegments.Add(new PMHistoryKey(row.BranchID, 0, 0, row.CostCodeID, row.AccountGroupID, 0));
						HistorySegments.Add(new PMHistoryKey(row.BranchID, row.ProjectID, 0, row.CostCodeID, row.AccountGroupID, 0));
						HistorySegments.Add(new PMHistoryKey(row.BranchID, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, 0));
					}

					// Marked only after all rows are indexed, so a failure part-way leaves the
					// project to be reloaded on a later warm-up.
					_projectsLoaded.Add(projectID);
				}
			}, _cancellationManager.Token);

		}

		private async Task UpdateCacheWithTimestamp<T>()
		{
			await _cacheDatabaseUpdater.UpdateCacheWithTimestamp(typeof(T), string.Empty, false, null);
		}

		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			_ensureOnlyOneWarmsUpSemaphore.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}
}
