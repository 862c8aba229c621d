using SQLite;

namespace Talbevia.Reports.Database
{
    /// <summary>
    /// Reads the connection-specific database of the active connection, never a shared one.
    /// </summary>
    public interface IConnectionDatabaseReader
    {
        /// <summary>
        /// Finds the first entity of type <typeparamref name="TRecord"/> in the
        /// connection-specific database for the active connection.
        /// </summary>
        TRecord FindFirst<TRecord>() where TRecord : class, new();
    }
}
