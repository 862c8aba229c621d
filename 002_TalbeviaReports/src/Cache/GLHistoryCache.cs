using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// General ledger history by ledger, branch, account and subaccount, loaded in segments: the
	/// period history of a ledger's financial year (with, for each key, its last record before the
	/// year, which carries the balance into the year), the by-date activity of a ledger's year,
	/// and a ledger's whole history for unposted amounts. While the connection is connected each
	/// segment is first brought up to date in the cache database, then read into memory from it;
	/// offline the database is read as an earlier session left it. Each segment is loaded once per
	/// instance.
	/// </summary>
	internal class GLHistoryCache : IGLHistoryCache
	{
		private readonly IAcumaticaConnection _connection;
		private readonly IRefreshCancellationManager _cancellationManager;
		private readonly ICacheDatabaseUpdater _cacheDatabaseUpdater;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
		private readonly IConnectionDatabaseWriter _connectionDatabaseWriter;
		private readonly IDataProvider _dataProvider;
		private readonly ICache<string, FinPeriod> _finPeriods;
		private readonly AsyncSemaphoreLocker _ensureOnlyOneWarmsUp = new AsyncSemaphoreLocker();

		private readonly ConcurrentDictionary<GLHistoryKey, GLHistoryValues> _cache = new ConcurrentDictionary<GLHistoryKey, GLHistoryValues>();
		private readonly HashSet<(int ledgerID, int financialYear)> _yearsLoaded = new HashSet<(int, int)>();
		private readonly HashSet<(int ledgerID, int financialYear)> _yearsLoadedByDate = new HashSet<(int, int)>();
		private readonly HashSet<int> _ledgersLoadedUnposted = new HashSet<int>();
		private readonly HashSet<int> _ledgersLoadedUnpostedByDate = new HashSet<int>();
		private bool _isDisposed;

		public GLHistoryCache(IAcumaticaConnection connection,
			IRefreshCancellationManager cancellationManager,
			ICacheDatabaseUpdater cacheDatabaseUpdater,
			IConnectionDatabaseProvider connectionDatabaseProvider,
			IConnectionDatabaseWriter connectionDatabaseWriter,
			IDataProvider dataProvider,
			ICache<string, FinPeriod> finPeriods)
		{
			_connection = connection;
			_cancellationManager = cancellationManager;
			_cacheDatabaseUpdater = cacheDatabaseUpdater;
			_connectionDatabaseProvider = connectionDatabaseProvider;
			_connectionDatabaseWriter = connectionDatabaseWriter;
			_dataProvider = dataProvider;
			_finPeriods = finPeriods;
		}

		/// <summary>
		/// Summary keys with branch 0, and with branch and subaccount 0, of every loaded record: a
		/// key absent here has no history at all.
		/// </summary>
		public ConcurrentHashSet<GLHistoryKey> HistorySegments { get; } = new ConcurrentHashSet<GLHistoryKey>();

		public BetweenMode BetweenMode => BetweenMode.WholeString;

		public bool HasSurrogate => false;

		public bool HasSegmentedKey => false;

		public ICollection<GLHistoryKey> Keys => _cache.Keys;

		public ICollection<GLHistoryValues> Values => _cache.Values;

		public Task WarmupAsync()
		{
			throw new NotSupportedException($"{nameof(GLHistoryCache)} warmup can only be performed per ledger and financial year.");
		}

		public Task<GLHistoryValues> GetAsync(int id)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Null when no loaded segment holds history of the key.
		/// </summary>
		public Task<GLHistoryValues> GetAsync(GLHistoryKey key)
		{
			_cache.TryGetValue(key, out GLHistoryValues values);
			return Task.FromResult(values);
		}

		/// <summary>
		/// History changes are fetched by timestamp: the records of the year, and the records that
		/// were each key's last activity at the year's first period.
		/// </summary>
		public Task WarmupByFinancialYear(int ledgerID, int financialYear)
		{
			var year = financialYear.ToString("0000");

			return WarmupOnceAsync(_yearsLoaded, (ledgerID, financialYear), async () =>
			{
				if (_connection.Status == ConnectionStatus.Connected)
				{
					await _cacheDatabaseUpdater.UpdateCacheWithTimestamp(typeof(GLHistory), $"LedgerID eq {ledgerID} and endswith(FinPeriodID,'{year}')", false);

					await _finPeriods.WarmupAsync();
					var firstPeriodOfYear = _finPeriods.Values.Where(period => period.FinYear == year).Select(period => period.FinPeriodID).OrderBy(id => id, StringComparer.Ordinal).FirstOrDefault();
					if (firstPeriodOfYear != null)
						await _cacheDatabaseUpdater.UpdateCacheWithTimestamp(typeof(GLHistoryLastActivity), $"LedgerID eq {ledgerID} and ReferenceFinPeriodID eq '{firstPeriodOfYear}'", false);
				}

				var yearStart = year + "00";
				var rows = ReadRows<GLHistory>(history => history.LedgerID == ledgerID).ToList();

				// The last record before the year, for each key, precedes the year's own records.
				AddHistory(rows
					.Where(history => string.CompareOrdinal(GetHistoryKey(history.FinPeriodID), yearStart) < 0)
					.GroupBy(history => GetKey(history))
					.Select(records => records.OrderBy(history => GetHistoryKey(history.FinPeriodID), StringComparer.Ordinal).Last()));
				AddHistory(rows.Where(history => history.FinPeriodID.EndsWith(year, StringComparison.Ordinal)));
			});
		}

		public Task WarmupByFinancialYearAndDate(int ledgerID, int financialYear)
		{
			var year = financialYear.ToString("0000");

			return WarmupOnceAsync(_yearsLoadedByDate, (ledgerID, financialYear), async () =>
			{
				if (_connection.Status == ConnectionStatus.Connected)
					await ReplaceSegmentAsync<GLTranByDatePosted>($"LedgerID eq {ledgerID} and endswith(FinPeriodID,'{year}')",
						transaction => transaction.LedgerID == ledgerID && transaction.FinPeriodID.EndsWith(year));

				AddActivityByDate(ReadRows<GLTranByDatePosted>(transaction => transaction.LedgerID == ledgerID && transaction.FinPeriodID.EndsWith(year)));
			});
		}

		/// <summary>
		/// Unposted amounts change without a new timestamp on the history record, so the ledger's
		/// whole history is read again rather than only the records with a newer timestamp.
		/// </summary>
		public Task WarmupUnpostedByPeriod(int ledgerID)
		{
			return WarmupOnceAsync(_ledgersLoadedUnposted, ledgerID, async () =>
			{
				if (_connection.Status == ConnectionStatus.Connected)
					await ReplaceSegmentAsync<GLHistory>($"LedgerID eq {ledgerID}", history => history.LedgerID == ledgerID);

				AddHistory(ReadRows<GLHistory>(history => history.LedgerID == ledgerID));
			});
		}

		public Task WarmupUnpostedByDate(int ledgerID)
		{
			return WarmupOnceAsync(_ledgersLoadedUnpostedByDate, ledgerID, async () =>
			{
				if (_connection.Status == ConnectionStatus.Connected)
					await ReplaceSegmentAsync<GLTranByDatePosted>($"LedgerID eq {ledgerID}", transaction => transaction.LedgerID == ledgerID);

				AddActivityByDate(ReadRows<GLTranByDatePosted>(transaction => transaction.LedgerID == ledgerID));
			});
		}

		/// <summary>
		/// Warmups run one at a time; a segment is marked loaded only after all its rows are in, so
		/// a failed load is tried again on the next call.
		/// </summary>
		private async Task WarmupOnceAsync<TSegment>(HashSet<TSegment> segmentsLoaded, TSegment segment, Func<Task> warmup)
		{
			await _ensureOnlyOneWarmsUp.LockAsync(async () =>
			{
				if (segmentsLoaded.Contains(segment))
					return;

				await warmup();

				segmentsLoaded.Add(segment);
			}, _cancellationManager.Token);
		}

		/// <summary>
		/// Loads the segment's rows from the server and puts them in place of the stored rows of
		/// the segment in one write transaction, so rows gone from the server go from the cache too.
		/// </summary>
		private async Task ReplaceSegmentAsync<TRow>(string filter, Expression<Func<TRow, bool>> segment) where TRow : new()
		{
			var rows = (await _dataProvider.LoadAsync(typeof(TRow), filter)).ToList();

			_connectionDatabaseWriter.ExecuteWriteTransaction(db =>
			{
				db.CreateTable<TRow>(CreateFlags.None);
				db.Table<TRow>().Delete(segment);

				foreach (var row in rows)
					db.InsertOrReplace(row);
			});
		}

		private List<TRow> ReadRows<TRow>(Expression<Func<TRow, bool>> segment) where TRow : new()
		{
			using (var db = _connectionDatabaseProvider.Create())
			{
				if (!db.TableExists(typeof(TRow)))
					throw new OfflineCacheUnavailableException(typeof(TRow).Name);

				return db.Table<TRow>().Where(segment).ToList();
			}
		}

		private void AddHistory(IEnumerable<GLHistory> rows)
		{
			foreach (var row in rows)
			{
				GetOrAddValues(GetKey(row)).ByPeriod[GetHistoryKey(row.FinPeriodID)] = row;

				HistorySegments.Add(new GLHistoryKey(row.LedgerID, 0, row.AccountID, 0));
				HistorySegments.Add(new GLHistoryKey(row.LedgerID, 0, row.AccountID, row.SubaccountID));
			}
		}

		private void AddActivityByDate(IEnumerable<GLTranByDatePosted> rows)
		{
			foreach (var row in rows)
			{
				var values = GetOrAddValues(new GLHistoryKey(row.LedgerID, row.BranchID, row.AccountID, row.SubaccountID));
				if (values.ByDate == null)
					values.ByDate = new ConcurrentDictionary<(string finPeriod, DateTime date), GLTranByDatePosted>();

				values.ByDate[(row.FinPeriodID, row.TranDate)] = row;
			}
		}

		private GLHistoryValues GetOrAddValues(GLHistoryKey key)
		{
			return _cache.GetOrAdd(key, _ => new GLHistoryValues { ByPeriod = new ConcurrentDictionary<string, GLHistory>() });
		}

		private static GLHistoryKey GetKey(GLHistory history) => new GLHistoryKey(history.LedgerID, history.BranchID, history.AccountID, history.SubaccountID);

		/// <summary>
		/// "MMYYYY" as "YYYYMM", so records order by time: "012024" gives "202401".
		/// </summary>
		private static string GetHistoryKey(string finPeriodID) => finPeriodID.Substring(2) + finPeriodID.Substring(0, 2);

		public void Dispose()
		{
			if (_isDisposed)
				return;

			_ensureOnlyOneWarmsUp.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}
}
