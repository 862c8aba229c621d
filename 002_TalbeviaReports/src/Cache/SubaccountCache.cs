using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class SubaccountCache : CacheBase<Subaccount>
	{
		public SubaccountCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
		}

		public override bool HasSurrogate => true;

		public override string GetKey(Subaccount entry)
		{
			// Trailing spaces are trimmed so padded codes from the database match the typed ones.
			return entry.SubaccountCD.TrimEnd();
		}

		public override int GetID(Subaccount entry)
		{
			return entry.SubaccountID;
		}
	}
}
