/*
 * Tells CacheBase how to index AccountGroup rows, by trimmed code and by numeric ID, and reports
 * that entries have a surrogate ID.
 */
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class AccountGroupCache : CacheBase<AccountGroup>
	{
		public AccountGroupCache(AcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
		}

		public override bool HasSurrogate => true;

		public override string GetKey(AccountGroup entry)
		{
			// Trailing spaces are dropped so the key does not depend on them.
			return entry.AccountGroupCD.TrimEnd();
		}

		public override int GetID(AccountGroup entry)
		{
			return entry.AccountGroupID;
		}
	}
}
