using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class LedgerCache : CacheBase<Ledger>
	{
		public LedgerCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
		}

		public override bool HasSurrogate => true;

		public override string GetKey(Ledger entry)
		{
			// Trailing spaces are trimmed so padded codes from the database match the typed ones.
			return entry.LedgerCD.TrimEnd();
		}

		public override int GetID(Ledger entry)
		{
			return entry.LedgerID;
		}
	}
}
