/*
 * Holds three in-memory caches for project reporting data. PMForecastDetailCache and PMBudgetCache
 * fill themselves one project at a time. Warmup(projectID) takes a semaphore and re-checks whether
 * the project is already loaded. It then either refreshes the local table once through the cache
 * updater while connected, or throws OfflineCacheUnavailableException when offline and the table
 * is absent. Finally it indexes that project's rows by composite key and records zero-filled
 * HistorySegments keys. GetAsync only reads what earlier warm-ups loaded, so a key from an
 * unloaded project yields null. ProjectTaskCodeCache instead builds a distinct task-code index
 * from a project task cache on first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	using System.Collections.Concurrent;
	using System.Linq;
	using Talbevia.Reports.Database;

	/// <summary>
	/// Maps each forecast key to an immutable per-period dictionary of detail rows. Lookups by
	/// integer ID and parameterless warm-up are rejected, so callers must call Warmup(projectID)
	/// before GetAsync(key).
	/// </summary>
	internal class PMForecastDetailCache : ICache<PMForecastDetailKey, ImmutableDictionary<string, PMForecastDetail>>
	{

		private bool _isDisposed;

		private AcumaticaConnection _connection;
		private readonly IRefreshCancellationManager _cancellationManager;
		private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
		/// <summary>
		/// Becomes true after the first successful table refresh while connected, so later project
		/// warm-ups on this instance read the local table without refreshing it. It is set only
		/// after the await completes, so a refresh that throws is retried on the next warm-up.
		/// </summary>
		private bool _dbRefreshed;

		private readonly AsyncSemaphoreLocker _ensureOnlyOneWarmsUpSemaphore = new AsyncSemaphoreLocker();

		/// <summary>
		/// Stores all projectIDs for which any PMForecast was already loaded into the cache
		/// </summary>
		private HashSet<int> _projectsLoaded = new HashSet<int>();

		/// <summary>
		/// Values are immutable dictionaries keyed by the rearranged FinPeriodID. Adding a period
		/// replaces the whole dictionary, and a reader holding an earlier one keeps an unchanged
		/// snapshot.
		/// </summary>
		private ConcurrentDictionary<PMForecastDetailKey, ImmutableDictionary<string, PMForecastDetail>> _cache =
		 new ConcurrentDictionary<PMForecastDetailKey, ImmutableDictionary<string, PMForecastDetail>>();

		/// <summary>
		/// We need to add a record to _cache (or update existing _cache) record
		/// when we load <see cref="PMForecastDetail"/>'s per ProjectID because
		/// HistoricalValuesWorker handles AccountGroupID/CostCodeID/TaskID/ProjectID=0
		/// while sending query to AC
		/// Therefore, we need to add keys where AccountGroupID/CostCodeID/TaskID/ProjectID=0
		/// and then filter then filter them using ProjectID (using and checking for that specific ProjectID)
		/// </summary>
		public HashSet<PMForecastDetailKey> HistorySegments { get; } = new HashSet<PMForecastDetailKey>();

		public PMForecastDetailCache(
			AcumaticaConnection connection,
			IRefreshCancellationManager cancellationManager,
			ICacheDatabaseUpdater cacheDatabaseUpdater,
			IConnectionDatabaseProvider connectionDatabaseProvider)
		{
			_connection = connection;
			_cancellationManager = cancellationManager;
			_cacheDatabaseUpdater = cacheDatabaseUpdater;
			_connectionDatabaseProvider = connectionDatabaseProvider;
		}

		public Task<ImmutableDictionary<string, PMForecastDetail>> GetAsync(int id)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Returns the cached period dictionary, or null when the key was never loaded; it does not
		/// trigger a warm-up.
		/// </summary>
		public virtual Task<ImmutableDictionary<string, PMForecastDetail>> GetAsync(PMForecastDetailKey key)
		{
			_cache.TryGetValue(key, out ImmutableDictionary<string, PMForecastDetail> result);
			return Task.FromResult(result);
		}

		public ICollection<PMForecastDetailKey> Keys => _cache.Keys;
		public ICollection<ImmutableDictionary<string, PMForecastDetail>> Values => _cache.Values;

		public virtual bool HasSegmentedKey => false;
		public virtual bool HasSurrogate => false;
		public BetweenMode BetweenMode => BetweenMode.WholeString;

		public Task WarmupAsync()
		{
			throw new Exception($"{nameof(PMForecastDetailCache)} warmup can only be performed per project.");
		}

		public async Task Warmup(int projectID)
		{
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
				   // Only the connected path refreshes the table. The offline path requires the
				   // table to already exist locally, and that existence is not checked when
				   // connected.
				   if (_connection.Status == ConnectionStatus.Connected)
				   {
					   if (!_dbRefreshed)
					   {
						   await UpdateCacheWithLastModifiedDateTime();
						   _dbRefreshed = true;
					   }
				   }
				   else if (!db.TableExists(typeof(PMForecastDetail)))
					   throw new OfflineCacheUnavailableException(typeof(PMForecastDetail).Name);

				   var rows = db.Table<PMForecastDetail>().Where(f => f.ProjectID == projectID);

				   foreach (var row in rows)
				   {
					   LoadPMForecastDetailRow(row);
				   }

				   // The project is marked as loaded only after every row is indexed. If a row
				   // throws, the project stays unmarked, and a later warm-up reloads it,
				   // overwriting the same keys and periods.
				   _projectsLoaded.Add(projectID);
			   }
		   }, _cancellationManager.Token);
		}

		private async Task UpdateCacheWithLastModifiedDateTime()
		{
			await _cacheDatabaseUpdater.UpdateCacheWithLastModifiedDateTime(typeof(PMForecastDetail), string.Empty, false);
		}

		void LoadPMForecastDetailRow(PMForecastDetail row)
		{
			PMForecastDetailKey key = new PMForecastDetailKey(
				row.RevisionID, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, row.InventoryID);

			// Moves the first two characters to the end, so a FinPeriodID of "032024" becomes
			// "202403". A value shorter than two characters makes Substring throw.
			string yymm = row.FinPeriodID.Substring(2) + row.FinPeriodID.Substring(0, 2);

			// Rows with the same key but different periods accumulate in one dictionary; a second
			// row for the same key and period replaces the first.
			if (_cache.TryGetValue(key, out ImmutableDictionary<string, PMForecastDetail> existing))
			{
				_cache[key] = existing.SetItem(yymm, row);
			}
			else
			{
				// GetOrAdd keeps an entry that another writer inserted first, in which case this
				// row is not added.
				_cache.GetOrAdd(key, ImmutableDictionary<string, PMForecastDetail>.Empty.SetItem(yymm, row));
			}

			// Add all possible history segments per project
			// AccountGroupID, Project 1 - CostCodeID, Project 1 - TaskID|InventoryID
			// (the first two are handled in the HistoricalAccountGroupValues and HistoricalCostCodeValues methods respectively)
			// to handle zeroes in those fields when sending a Union query to AC for EmployeeProjectRevenue table
			HistorySegments.Add(new PMForecastDetailKey(row.RevisionID, 0, 0, 0, 0, 0));
			// Together with the line above, each row adds five keys. All of them keep RevisionID,
			// fill progressively more of AccountGroupID, CostCodeID, ProjectID and TaskID, and
			// always set InventoryID to 0. For revision 2, group 7, cost code 9, project 4 and
			// task 5, they run from (2,0,0,0,0,0) to (2,4,5,9,7,0). The HashSet drops repeats
			// across rows.
			HistorySegments.Add(new PMForecastDetailKey(row.RevisionID, 0, 0, 0, row.AccountGroupID, 0));
			HistorySegments.Add(new PMForecastDetailKey(row.RevisionID, 0, 0, row.CostCodeID, row.AccountGroupID, 0));
			HistorySegments.Add(new PMForecastDetailKey(row.RevisionID, row.ProjectID, 0, row.CostCodeID, row.AccountGroupID, 0));
			HistorySegments.Add(new PMForecastDetailKey(row.RevisionID, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, 0));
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

	/// <summary>
	/// Holds one PMBudget row per key, loaded per project the same way as the forecast cache but
	/// without grouping by period.
	/// </summary>
	internal class PMBudgetCache : ICache<PMHistoryKey, PMBudget>, IDisposable
	{
		private bool _isDisposed;

		private AcumaticaConnection _connection;
		private readonly IRefreshCancellationManager _cancellationManager;
		private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
		private bool _dbRefreshed;

		private readonly AsyncSemaphoreLocker _ensureOnlyOneWarmsUpAsync = new AsyncSemaphoreLocker();

		/// <summary>
		/// Stores all projectIDs for which any PMBudget was already loaded into the cache
		/// </summary>
		private HashSet<int> _projectsLoaded = new HashSet<int>();

		private ConcurrentDictionary<PMHistoryKey, PMBudget> _cache = new ConcurrentDictionary<PMHistoryKey, PMBudget>();

		/// <summary>
		/// We need to add a record to _cache (or update existing _cache) record
		/// when we load <see cref="PMBudget"/>'s per ProjectID because
		/// HistoricalValuesWorker handles AccountGroupID/CostCodeID/TaskID/ProjectID=0
		/// while sending query to AC
		/// Therefore, we need to add keys where AccountGroupID/CostCodeID/TaskID/ProjectID=0
		/// and then filter then filter them using ProjectID (using and checking for that specific ProjectID)
		/// </summary>
		public HashSet<PMHistoryKey> HistorySegments { get; } = new HashSet<PMHistoryKey>();

		public PMBudgetCache(AcumaticaConnection connection,
			IRefreshCancellationManager cancellationManager,
			ICacheDatabaseUpdater cacheDatabaseUpdater,
			IConnectionDatabaseProvider connectionDatabaseProvider)
		{
			_connection = connection;
			_cancellationManager = cancellationManager;
			_cacheDatabaseUpdater = cacheDatabaseUpdater;
			_connectionDatabaseProvider = connectionDatabaseProvider;
		}

		public Task<PMBudget> GetAsync(int id)
		{
			throw new NotSupportedException();
		}
		public virtual Task<PMBudget> GetAsync(PMHistoryKey key)
		{
			_cache.TryGetValue(key, out PMBudget result);
			return Task.FromResult(result);
		}

		public ICollection<PMHistoryKey> Keys => _cache.Keys;
		public ICollection<PMBudget> Values => _cache.Values;
		/// <summary>
		/// Through the ICache interface, Values throws NotSupportedException; only the public
		/// Values property on the class itself returns the cached rows.
		/// </summary>
		ICollection<PMBudget> ICache<PMHistoryKey, PMBudget>.Values => throw new NotSupportedException();

		public virtual bool HasSegmentedKey => false;
		public virtual bool HasSurrogate => false;
		public BetweenMode BetweenMode => BetweenMode.WholeString;

		public Task WarmupAsync()
		{
			throw new Exception($"{nameof(PMBudgetCache)} warmup can only be performed per project.");
		}

		public async Task Warmup(int projectID)
		{
			if (_projectsLoaded.Contains(projectID))
			{
				return;
			}

			await _ensureOnlyOneWarmsUpAsync.LockAsync(async () =>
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
						   await UpdateCacheWithLastModifiedDateTime();
						   _dbRefreshed = true;
					   }
				   }
				   else if (!db.TableExists(typeof(PMBudget)))
					   throw new OfflineCacheUnavailableException(typeof(PMBudget).Name);

				   var rows = db.Table<PMBudget>().Where(b => b.ProjectID == projectID);

				   foreach (var row in rows)
				   {
					   LoadPMBudgetRow(row);
				   }

				   _projectsLoaded.Add(projectID);
			   }
		   }, _cancellationManager.Token);
		}

		private async Task UpdateCacheWithLastModifiedDateTime()
		{
			await _cacheDatabaseUpdater.UpdateCacheWithLastModifiedDateTime(typeof(PMBudget), string.Empty, false);
		}

		void LoadPMBudgetRow(PMBudget row)
		{
			// The first key component is always 0 for budgets, so budget rows are indexed without
			// the component that PMHistoryCache fills with BranchID.
			PMHistoryKey key = new PMHistoryKey(
				0, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, row.InventoryID);

			// A later row with the same key overwrites the earlier one.
			_cache[key] = row;

			// Add all possible history segments per project
			// AccountGroupID, Project 1 - CostCodeID, Project 1 - TaskID|InventoryID
			// (the first two are handled in the HistoricalAccountGroupValues and HistoricalCostCodeValues methods respectively)
			// to handle zeroes in those fields when sending a Union query to AC for EmployeeProjectRevenue table
			HistorySegments.Add(new PMHistoryKey(0, 0, 0, 0, row.AccountGroupID, 0));
			// Four segments are added per row, one fewer than in the forecast cache. There is no
			// all-zero key here, and the first component and InventoryID stay 0.
			HistorySegments.Add(new PMHistoryKey(0, 0, 0, row.CostCodeID, row.AccountGroupID, 0));
			HistorySegments.Add(new PMHistoryKey(0, row.ProjectID, 0, row.CostCodeID, row.AccountGroupID, 0));
			HistorySegments.Add(new PMHistoryKey(0, row.ProjectID, row.TaskID, row.CostCodeID, row.AccountGroupID, 0));
		}

		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			_ensureOnlyOneWarmsUpAsync.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}

	internal class ProjectTaskCodeCache : ICache<string, ProjectTaskCode>, IDisposable
	{
		private bool _isDisposed;

		private ICache<string, ProjectTask> _projectTasks;
		/// <summary>
		/// Created only by WarmupAsync, so Keys and Values need a completed warm-up before use.
		/// </summary>
		private Dictionary<string, ProjectTaskCode> _distinctTasks;

		private bool _cacheWarm = false;
		private readonly AsyncSemaphoreLocker _locker = new AsyncSemaphoreLocker();

		public ProjectTaskCodeCache(ICache<string, ProjectTask> projectTasks)
		{
			// Starts true and is cleared during warm-up as soon as any trimmed task code contains
			// a dash; once false, it stays false for this instance.
			HasSegmentedKey = true;
			_projectTasks = projectTasks;
		}

		public bool HasSegmentedKey { get; private set; }
		public bool HasSurrogate => false;
		public BetweenMode BetweenMode => BetweenMode.WholeString;
		public ICollection<string> Keys => _distinctTasks.Keys;
		public ICollection<ProjectTaskCode> Values => _distinctTasks.Values;

		public Task<ProjectTaskCode> GetAsync(int id)
		{
			throw new NotSupportedException();
		}
		public async Task<ProjectTaskCode> GetAsync(string key)
		{
			await WarmupAsync();

			if (HasSegmentedKey)
			{
				// When no task code contains a dash, dashes are stripped from the lookup key, so
				// "AB-01" is looked up as "AB01". If any code contains a dash, the key is used as
				// given; it is never trimmed here.
				key = key.Replace("-", "");
			}

			if (_distinctTasks.TryGetValue(key, out ProjectTaskCode projectTask))
			{
				return projectTask;
			}
			return null;
		}

		public async Task WarmupAsync()
		{
			if (!_cacheWarm)
			{
				await _locker.LockAsync(async () =>
				{
					if (!_cacheWarm)
					{
						// Replaced at the start of each build inside the lock. Because _cacheWarm
						// is set only at the end, a build that throws leaves it false, and the
						// next call rebuilds from scratch.
						_distinctTasks = new Dictionary<string, ProjectTaskCode>();

						await _projectTasks.WarmupAsync();

						foreach (var projectTask in _projectTasks.Values)
						{
							var sTaskCD = projectTask.TaskCD.TrimEnd();
							if (HasSegmentedKey && sTaskCD.Contains("-"))
							{
							    HasSegmentedKey = false;
							}

							// Tasks with the same code in different projects collapse to one
							// entry; the first one seen keeps its untrimmed TaskCD.
							if (!_distinctTasks.ContainsKey(sTaskCD))
							{
							    _distinctTasks.Add(sTaskCD, new ProjectTaskCode { TaskCD = projectTask.TaskCD });
							}
						}

						_cacheWarm = true;
					}
				});
			}
		}

		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			_locker.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}
}
