using System;
using SQLite;

namespace Talbevia.Reports.Database
{
    public static class SQLiteConnectionExtensions
    {
        /// <summary>
        /// Tells whether the cache database holds the table that <paramref name="rowType"/> maps
        /// to (its Table attribute's name, else its class name).
        /// </summary>
        public static bool TableExists(this SQLiteConnection databaseConnection, Type rowType)
        {
            var tableName = databaseConnection.GetMapping(rowType).TableName;

            return databaseConnection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = ?", tableName) > 0;
        }
    }
}
