using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class FinPeriodCache : CacheBase<FinPeriod>
	{
		public FinPeriodCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
		}

		public override string GetKey(FinPeriod entry)
		{
			// Stored as MMYYYY; the dash of a typed MM-YYYY is dropped by the segmented-key lookup.
			return entry.FinPeriodID;
		}
	}
}
