using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	internal class AccountClassCache : CacheBase<AccountClass>
	{
		public AccountClassCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) :
			base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
		}

		public override string GetKey(AccountClass entry)
		{
			// Trailing spaces are trimmed so padded codes from the database match the typed ones.
			return entry.AccountClassCD.TrimEnd();
		}
	}
}
