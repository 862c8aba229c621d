/*
 * Stores one string in its own database table through a database-backed memory cache. Storing null
 * drops the table. Any other value creates the table if needed and is written with ID 1. Reads
 * return the Value of the first row found, or null.
 */
using SQLite;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;

namespace Talbevia.Reports.Cache
{
	public class SingleRecordValueCache<TTable> : ISingleRecordValueCache<TTable>
		where TTable : class, IStringRecord, new()
	{
		private readonly IDatabaseBackedMemoryValueCache<string> _innerCache;

		public SingleRecordValueCache(DatabaseBackedMemoryValueCache<string>.Factory databaseBackedMemoryCacheFactory,
			IConnectionDatabaseReader connectionDatabaseReader, IConnectionDatabaseWriter connectionDatabaseWriter)
		{
			_innerCache = databaseBackedMemoryCacheFactory(value =>
			{
				connectionDatabaseWriter.ExecuteWriteTransaction(connection =>
				{
					if (value == null)
						connection.DropTable<TTable>();
					else
					{
						connection.CreateTable<TTable>(CreateFlags.None);
						connection.InsertOrReplace(new TTable {ID = 1, Value = value});
					}
				});
			}, () => connectionDatabaseReader.FindFirst<TTable>()?.Value);
		}

		public void Store(string value) => _innerCache.Store(value);

		public string TryGet() => _innerCache.TryGet();
	}
}
