/*
 * Caches cost code records through the shared CacheBase machinery. Each entry is keyed by its
 * CostCodeCD with trailing spaces trimmed, and its CostCodeID serves as the surrogate ID. The
 * constructor marks the key as segmented.
 */
using System.Collections.Immutable;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	using Talbevia.Reports.Database;

	internal class CostCodeCache : CacheBase<CostCode>
	{
		public CostCodeCache(IAcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) : base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
		}

		public override bool HasSurrogate => true;

		public override string GetKey(CostCode entry)
		{
			// Trailing spaces are trimmed, so a padded code such as "0100  " is stored and matched
			// as "0100".
			return entry.CostCodeCD.TrimEnd();
		}

		public override int GetID(CostCode entry)
		{
			return entry.CostCodeID;
		}
	}
}
