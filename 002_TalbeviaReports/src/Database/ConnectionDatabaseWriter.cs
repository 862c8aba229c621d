using System;
using SQLite;

namespace Talbevia.Reports.Database
{
    public interface IConnectionDatabaseWriter
    {
        /// <summary>
        /// Runs the action inside one write transaction, so its changes are committed together.
        /// </summary>
        void ExecuteWriteTransaction(Action<SQLiteConnection> transaction);
    }

    public interface IDatabaseWriterLockContext
    {
        /// <summary>
        /// Writers lock per database path, so two connections sharing a file are serialized.
        /// </summary>
        object GetExclusiveWriterLockObject(string cacheDatabasePath);
    }

    public interface IGetCacheDatabasePath
    {
        string CacheDatabasePath { get; }
    }

    /// <summary>
    /// Writers of one database file take turns, each on its own connection, so a write transaction
    /// never meets another writer's open transaction.
    /// </summary>
    public class ConnectionDatabaseWriter : IConnectionDatabaseWriter
    {
        private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;
        private readonly IDatabaseWriterLockContext _databaseWriterLockContext;
        private readonly IGetCacheDatabasePath _getCacheDatabasePath;

        public ConnectionDatabaseWriter(IConnectionDatabaseProvider connectionDatabaseProvider,
            IDatabaseWriterLockContext databaseWriterLockContext, IGetCacheDatabasePath getCacheDatabasePath)
        {
            _connectionDatabaseProvider = connectionDatabaseProvider;
            _databaseWriterLockContext = databaseWriterLockContext;
            _getCacheDatabasePath = getCacheDatabasePath;
        }

        /// <summary>
        /// Commits when the action returns; an exception rolls the whole transaction back and is
        /// rethrown.
        /// </summary>
        public void ExecuteWriteTransaction(Action<SQLiteConnection> transaction)
        {
            lock (_databaseWriterLockContext.GetExclusiveWriterLockObject(_getCacheDatabasePath.CacheDatabasePath))
            {
                using (var databaseConnection = _connectionDatabaseProvider.Create())
                {
                    databaseConnection.RunInTransaction(() => transaction(databaseConnection));
                }
            }
        }
    }
}
