using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class BranchCache : CacheBase<Branch>
	{
		public BranchCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
		}

		public override bool HasSurrogate => true;

		public override string GetKey(Branch entry)
		{
			// Trailing spaces are trimmed so padded codes from the database match the typed ones.
			return entry.BranchCD.TrimEnd();
		}

		public override int GetID(Branch entry)
		{
			return entry.BranchID;
		}
	}
}
