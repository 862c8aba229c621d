using SQLite;

namespace Talbevia.Reports.Database
{
    /// <summary>
    /// Each call opens a new connection, and the caller must dispose it.
    /// </summary>
    public interface IConnectionDatabaseProvider
    {
        /// <summary>
        /// Returns a new sqlite connection to the connection-specific database
        /// for the active connection.
        /// </summary>
        SQLiteConnection Create();
    }
}
