using System;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Identifies forecast lines by revision, project, task, cost code, account group and inventory
	/// item. Zero stands for "any" in the summary keys of the history segments; the revision is
	/// compared exactly.
	/// </summary>
	public readonly struct PMForecastDetailKey : IEquatable<PMForecastDetailKey>
	{
		public PMForecastDetailKey(string revision, int projectID, int taskID, int costCodeID, int accountGroupID, int inventoryID)
		{
			Revision = revision;
			ProjectID = projectID;
			TaskID = taskID;
			CostCodeID = costCodeID;
			AccountGroupID = accountGroupID;
			InventoryID = inventoryID;
		}

		public string Revision { get; }

		public int ProjectID { get; }

		public int TaskID { get; }

		public int CostCodeID { get; }

		public int AccountGroupID { get; }

		public int InventoryID { get; }

		public bool Equals(PMForecastDetailKey other) =>
			string.Equals(Revision, other.Revision, StringComparison.Ordinal)
			&& ProjectID == other.ProjectID
			&& TaskID == other.TaskID
			&& CostCodeID == other.CostCodeID
			&& AccountGroupID == other.AccountGroupID
			&& InventoryID == other.InventoryID;

		public override bool Equals(object obj) => obj is PMForecastDetailKey other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(Revision, ProjectID, TaskID, CostCodeID, AccountGroupID, InventoryID);
	}
}
