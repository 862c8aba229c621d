using System.Linq;

namespace Talbevia.Reports.Database
{
    public class ConnectionDatabaseReader : IConnectionDatabaseReader
    {
        private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;

        public ConnectionDatabaseReader(IConnectionDatabaseProvider connectionDatabaseProvider)
        {
            _connectionDatabaseProvider = connectionDatabaseProvider;
        }

        /// <summary>
        /// Returns null when the table holds no row or has not been created yet.
        /// </summary>
        public TRecord FindFirst<TRecord>() where TRecord : class, new()
        {
            using (var databaseConnection = _connectionDatabaseProvider.Create())
            {
                if (!databaseConnection.TableExists(typeof(TRecord)))
                    return null;

                return databaseConnection.Table<TRecord>().FirstOrDefault();
            }
        }
    }
}
