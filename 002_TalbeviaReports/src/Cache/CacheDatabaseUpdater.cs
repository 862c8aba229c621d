/*
 * Copies rows of a given type from the data provider into a local SQLite cache table, either as a
 * full reload or incrementally. Incremental loads read a Timestamp row kept per type and filter,
 * and add a "greater than" condition on a binary timestamp or a last-modified date. They then
 * insert the returned rows and save the largest value seen back into that row. Each load runs in
 * one write transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Cache
{
	public class CacheDatabaseUpdater : ICacheDatabaseUpdater
	{
		/// <summary>
		/// Marks a Timestamp that has never recorded a load: while LastModifiedDateTime equals this
		/// date, no date condition is added and every row is fetched.
		/// </summary>
		private static readonly DateTime _defaultTimestampLastModifiedDateTime = new DateTime(1901, 1, 1);
		private readonly IDataProvider _dataProvider;
		private readonly IConnectionDatabaseWriter _connectionDatabaseWriter;
		private readonly IConnectionDatabaseProvider _connectionDatabaseProvider;

		public CacheDatabaseUpdater(IDataProvider dataProvider, IConnectionDatabaseWriter connectionDatabaseWriter,
			IConnectionDatabaseProvider connectionDatabaseProvider)
		{
			_dataProvider = dataProvider;
			_connectionDatabaseWriter = connectionDatabaseWriter;
			_connectionDatabaseProvider = connectionDatabaseProvider;
		}

		public async Task UpdateCacheFull(Type rowType, string filter, bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null)
		{
			var rows = await LoadFromProviderAsync(rowType, filter, rowProcessDelegate);

			// Full reload: the table is dropped and recreated, and no Timestamp is passed, so the
			// saved incremental position for this type and filter is left unchanged.
			UpdateRowsInDatabase(rowType, rows, new DatabaseRowUpdateOptions
			{
				ShouldRecreateTable = true,
				ShouldForbidDuplicateKeys = shouldForbidDuplicateKeys
			});
		}

		public async Task UpdateCacheWithLastModifiedDateTime(Type type, string filter, bool shouldForbidDuplicateKeys)
		{
			await UpdateCacheWithLastModifiedDateTime(type, "LastModifiedDateTime", filter, shouldForbidDuplicateKeys, null);
		}

		public async Task UpdateCacheWithLastModifiedDateTime(Type rowType, string lastModifiedDateTimePropertyName,
			string filter, bool shouldForbidDuplicateKeys,
			Action<object> rowProcessDelegate = null)
		{
			rowType.GetProperty(lastModifiedDateTimePropertyName);
			// The Timestamp is looked up with the caller's filter before the date condition is
			// appended, so every run for the same type and filter reads and writes the same row.
			var timestamp = GetTimestampFromDatabaseOrDefault(rowType, filter);
			if (timestamp.LastModifiedDateTime != _defaultTimestampLastModifiedDateTime)
			{
				filter = filter.AppendIf(!string.IsNullOrEmpty(filter), " and ");
				filter +=
					$"{lastModifiedDateTimePropertyName} gt datetime'{timestamp.LastModifiedDateTime:yyyy-MM-ddTHH:mm:ss.fff}'";
			}

			var rows = await LoadFromProviderAsync(rowType, filter, rowProcessDelegate);

			UpdateRowsInDatabase(rowType, rows, new DatabaseRowUpdateOptions
			{
				ShouldForbidDuplicateKeys = shouldForbidDuplicateKeys,
				ShouldRecreateTable = false,
				PreUpdateTimestamp = timestamp,
				LastModifiedDateTimeProperty = rowType.GetProperty(lastModifiedDateTimePropertyName)
			});
		}

		private Timestamp GetTimestampFromDatabaseOrDefault(Type rowType, string filter)
		{
			EnsureTimestampTableExists();

			string timestampTableName = GetDatabaseTimeStampKey(rowType, filter);
			using (var databaseConnection = _connectionDatabaseProvider.Create())
			{
				var timestamp = databaseConnection.Find<Timestamp>(timestampTableName);
				// A missing row gives a new, unsaved Timestamp with the default date and no
				// LastTimestamp; it is written only by an incremental update.
				if (timestamp == null)
				{
					timestamp = new Timestamp
					{
						TableName = timestampTableName,
						LastModifiedDateTime = _defaultTimestampLastModifiedDateTime
					};
				}

				return timestamp;
			}
		}

		public async Task UpdateCacheWithTimestamp(Type type, string filter,
			bool shouldForbidDuplicateKeys, Action<object> rowProcessDelegate = null)
		{
			await UpdateCacheWithTimestamp(type, "Timestamp", filter, shouldForbidDuplicateKeys, rowProcessDelegate);
		}

		public async Task UpdateCacheWithTimestamp(Type type, string timestampPropertyName, string filter,
			bool shouldForbidDuplicateKeys,
			Action<object> rowProcessDelegate = null)
		{
			type.GetProperty(timestampPropertyName);
			Timestamp timestamp = GetTimestampFromDatabaseOrDefault(type, filter);

			// An empty LastTimestamp means there was no earlier timestamped load, so the whole
			// filtered set is requested.
			if (!string.IsNullOrEmpty(timestamp.LastTimestamp))
			{
				filter = filter.AppendIf(!string.IsNullOrEmpty(filter), " and ");

				// Example of admittedly weird V4 timestamp: lastModified gt binary'00000000001282F6'
				filter = filter + timestampPropertyName + " gt binary'" +
						 Base64TimestampToODataBinaryLiteral(timestamp.LastTimestamp) + "'";
			}

			IEnumerable<object> rows = await LoadFromProviderAsync(type, filter, rowProcessDelegate);

			UpdateRowsInDatabase(type, rows, new DatabaseRowUpdateOptions
			{
				PreUpdateTimestamp = timestamp,
				ShouldRecreateTable = false,
				ShouldForbidDuplicateKeys = shouldForbidDuplicateKeys,
				TimestampProperty = type.GetProperty(timestampPropertyName)
			});
		}

		private void EnsureTimestampTableExists()
		{
			_connectionDatabaseWriter.ExecuteWriteTransaction(db =>
			{
				db.CreateTable<Timestamp>(CreateFlags.None);
			});
		}

		private void UpdateRowsInDatabase(Type rowType, IEnumerable<object> rows, DatabaseRowUpdateOptions options)
		{
			_connectionDatabaseWriter.ExecuteWriteTransaction(databaseConnection =>
			{
				DropTableIfNeeded(rowType, options, databaseConnection);

				databaseConnection.CreateTable(rowType, CreateFlags.None);

				Timestamp timestampToUpdate = options.PreUpdateTimestamp;

				// The rows are enumerated here, inside the transaction, so the per-row delegate
				// from LoadFromProviderAsync runs at this point, once per row.
				foreach (object row in rows)
				{
					// With duplicates forbidden, a constraint failure becomes
					// DuplicateKeyInCacheTableException carrying the row; otherwise a row with an
					// existing key replaces the stored one.
					if (options.ShouldForbidDuplicateKeys)
					{
						try
						{
							databaseConnection.Insert(row);
						}
						catch (SQLiteException e) when (e.Result.HasFlag(SQLite3.Result.Constraint))
						{
							throw new DuplicateKeyInCacheTableException(row);
						}
					}
					else
						databaseConnection.InsertOrReplace(row);

					// Keeps the largest binary timestamp across the stored value and all new rows,
					// compared by their decoded bytes.
					if (timestampToUpdate != null && options.TimestampProperty != null)
					{
						var value = options.TimestampProperty.GetValue(row) as string;
						if (Compare(value, timestampToUpdate.LastTimestamp) > 0)
							timestampToUpdate.LastTimestamp = value;
					}

					if (timestampToUpdate != null && options.LastModifiedDateTimeProperty != null)
					{
						var value = (DateTime)options.LastModifiedDateTimeProperty.GetValue(row);
						if (value > timestampToUpdate.LastModifiedDateTime)
							timestampToUpdate.LastModifiedDateTime = value;
					}
				}

				// The new position is saved in the same transaction as the rows it covers.
				if (timestampToUpdate != null)
					databaseConnection.InsertOrReplace(timestampToUpdate);
			});
		}

		private static void DropTableIfNeeded(Type rowType, DatabaseRowUpdateOptions options, SQLiteConnection databaseConnection)
		{
			if (options.ShouldRecreateTable)
				databaseConnection.DropTable(new TableMapping(rowType, CreateFlags.None));
		}

		private static string GetDatabaseTimeStampKey(Type type, string filter)
		{
			// Example: type Account with filter "Active eq true" gives "Account+Active eq true";
			// an empty filter gives just "Account".
			return type.Name.AppendIf(!string.IsNullOrEmpty(filter), "+" + filter);
		}

		private async Task<IEnumerable<object>> LoadFromProviderAsync(Type type, string filter, Action<object> rowProcessDelegate = null)
		{
			var result = await _dataProvider.LoadAsync(type, filter);

			// Select is deferred, so the delegate runs when the rows are enumerated, not here;
			// enumerating twice would run it twice.
			return result.Select(row =>
			{
				rowProcessDelegate?.Invoke(row);
				return row;
			});
		}

		private class DatabaseRowUpdateOptions
		{
			public bool ShouldForbidDuplicateKeys { get; set; }

			public bool ShouldRecreateTable { get; set; }

			public Timestamp PreUpdateTimestamp { get; set; }

			public PropertyInfo TimestampProperty { get; set; }

			public PropertyInfo LastModifiedDateTimeProperty { get; set; }
		}

		private static string Base64TimestampToODataBinaryLiteral(string value)
		{
			// With no stored value this yields sixteen zeros. Otherwise the decoded bytes are
			// written as uppercase hex pairs with BitConverter's dashes removed, so eight bytes
			// become sixteen digits.
			if (string.IsNullOrEmpty(value))
				return new string('0', 16);

			return BitConverter.ToString(Convert.FromBase64String(value)).Replace("-", string.Empty);
		}

		internal static int Compare(string t1, string t2)
		{
			// A non-empty value always beats an empty one, so the first timestamped row replaces
			// an empty LastTimestamp; otherwise both strings are decoded and the byte arrays
			// compared element by element.
			if (!string.IsNullOrEmpty(t1) && string.IsNullOrEmpty(t2))
				return 1;

			byte[] bytes1 = Convert.FromBase64String(t1);
			byte[] bytes2 = Convert.FromBase64String(t2);

			return StructuralComparisons.StructuralComparer.Compare(bytes1, bytes2);
		}
	}
}
