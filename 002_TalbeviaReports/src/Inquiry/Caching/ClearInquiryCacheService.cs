/*
 * Drops every SQLite table whose name starts with the table-name prefix for the given inquiry. It
 * then deletes rows from the Timestamp table whose TableName is in that name sequence, but only
 * when that table exists.
 */
using System.Linq;
using SQLite;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;

namespace Talbevia.Reports.Inquiry.Caching
{
	public class ClearInquiryCacheService : IClearInquiryCache
	{
		readonly IGetInquiryTableName _getInquiryTableName;

		public ClearInquiryCacheService(IGetInquiryTableName getInquiryTableName)
		{
			_getInquiryTableName = getInquiryTableName;
		}

		public void ClearInquiryCache(SQLiteConnection db, string giName)
		{
			// The bound prefix is joined to '%' inside SQL, so the prefix itself is never
			// concatenated into the query text; '_' or '%' inside the prefix still act as LIKE
			// wildcards.
			const string query = "SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE ? || '%'";
			var tableNamesToDelete = db.Query<TableName>(query, _getInquiryTableName.GetTableNamePrefix(giName)).Select(x => x.Name);
			foreach (var tableName in tableNamesToDelete)
			{
				db.Execute($"DROP TABLE if exists [{tableName}]");
			}

			if (db.TableExists(typeof(Timestamp)))
			{
				db.Table<Timestamp>().Delete(t => tableNamesToDelete.Contains(t.TableName));
			}
		}

		/// <summary>
		/// Receives the name column of each sqlite_master row returned by the query.
		/// </summary>
		class TableName
		{
			public string Name { get; set; }
		}
	}
}
