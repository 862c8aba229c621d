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
}
