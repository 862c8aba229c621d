using SQLite;

namespace Talbevia.Reports.Database
{
    public class ConnectionDatabaseProvider : IConnectionDatabaseProvider
    {
        private readonly IGetCacheDatabasePath _getCacheDatabasePath;

        /// <summary>
        /// sqlite-net's own start-up picks the bundled e_sqlite3 library, which is not shipped: the
        /// machine's sqlite3 library is chosen and frozen before the first connection opens, so that
        /// start-up keeps it.
        /// </summary>
        static ConnectionDatabaseProvider()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
            SQLitePCL.raw.FreezeProvider();
        }

        public ConnectionDatabaseProvider(IGetCacheDatabasePath getCacheDatabasePath)
        {
            _getCacheDatabasePath = getCacheDatabasePath;
        }

        /// <summary>
        /// Opens (creating it when missing) the cache database of the scope's connection.
        /// </summary>
        public SQLiteConnection Create()
        {
            return new SQLiteConnection(_getCacheDatabasePath.CacheDatabasePath,
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
        }
    }
}
