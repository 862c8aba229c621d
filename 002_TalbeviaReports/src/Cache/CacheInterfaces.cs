/*
 * Contracts for cached data: connection-bound values that can be read, refreshed or cleared, an
 * updater that loads rows of a runtime type into the cache database, a history cache with warm-up
 * calls by ledger and year, and a store-and-read slot.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Cache
{
    /// <summary>
    /// Unlike IConnectionDependentAsyncValue it has no refresh call, so callers can only read the
    /// value or force a clear.
    /// </summary>
    public interface IAutoRefreshingConnectionDependentAsyncValue<TEntity> : IDisposable where TEntity : class
    {
        Task<TEntity> GetAsync();
        Task ForceClearAsync();
    }

    public interface ICacheDatabaseUpdater
    {
        /// <summary>
        /// The overloads differ in whether they track a last-modified time or a timestamp, and
        /// whether they name the property holding it; most accept an optional per-row callback.
        /// </summary>
        Task UpdateCacheFull(Type rowType, string filter, bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null);
        Task UpdateCacheWithLastModifiedDateTime(Type type, string filter, bool shouldForbidDuplicateKeys);
        Task UpdateCacheWithLastModifiedDateTime(Type rowType, string lastModifiedDateTimePropertyName, string filter, bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null);
        Task UpdateCacheWithTimestamp(Type type, string filter, bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null);
        Task UpdateCacheWithTimestamp(Type type, string timestampPropertyName, string filter, bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null);
    }

    public interface IConnectionDependentAsyncValue<TEntity> : IDisposable where TEntity : class
    {
        Task<TEntity> GetAsync();
        Task RefreshCacheValueAsync();
        Task ForceClearAsync();
    }

    public interface IGLHistoryCache : ICache<GLHistoryKey, GLHistoryValues>, IDisposable
    {
        ConcurrentHashSet<GLHistoryKey> HistorySegments { get; }
        Task WarmupByFinancialYear(int ledgerID, int financialYear);
        Task WarmupByFinancialYearAndDate(int ledgerID, int financialYear);
        Task WarmupUnpostedByDate(int ledgerID);
        Task WarmupUnpostedByPeriod(int ledgerID);
    }

    /// <summary>
    /// The class constraint lets TryGet return null.
    /// </summary>
    public interface IValueCache<TEntity> where TEntity : class
    {
        void Store(TEntity value);
        TEntity TryGet();
    }
}
