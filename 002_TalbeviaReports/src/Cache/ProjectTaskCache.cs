/*
 * Caches project tasks through CacheBase with a composite key of project ID and task code, so
 * equal task codes in different projects stay distinct; TaskID serves as the surrogate ID.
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

	internal class ProjectTaskCache : CacheBase<ProjectTask>
	{
		public ProjectTaskCache(AcumaticaConnection connection, IRefreshCancellationManager cancellationManager, ICacheDatabaseUpdater cacheDatabaseUpdater, IConnectionDatabaseProvider connectionDatabaseProvider) : base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
		}

		public override bool HasSurrogate => true;

		public override string GetKey(ProjectTask entry)
		{
			// Project 12 with TaskCD "T01  " yields the key "12|T01", because only the task code
			// is trimmed.
			return $"{entry.ProjectID}|{entry.TaskCD.TrimEnd()}";
		}

		public override int GetID(ProjectTask entry)
		{
			return entry.TaskID;
		}
	}
}
