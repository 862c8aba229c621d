using System;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// Identifies project history (and, with branch 0, a budget line) by branch, project, task, cost
	/// code, account group and inventory item. Zero stands for "any" in the summary keys of the
	/// history segments.
	/// </summary>
	public readonly struct PMHistoryKey : IEquatable<PMHistoryKey>
	{
		public PMHistoryKey(int branchID, int projectID, int taskID, int costCodeID, int accountGroupID, int inventoryID)
		{
			BranchID = branchID;
			ProjectID = projectID;
			TaskID = taskID;
			CostCodeID = costCodeID;
			AccountGroupID = accountGroupID;
			InventoryID = inventoryID;
		}

		public int BranchID { get; }

		public int ProjectID { get; }

		public int TaskID { get; }

		public int CostCodeID { get; }

		public int AccountGroupID { get; }

		public int InventoryID { get; }

		public bool Equals(PMHistoryKey other) =>
			BranchID == other.BranchID
			&& ProjectID == other.ProjectID
			&& TaskID == other.TaskID
			&& CostCodeID == other.CostCodeID
			&& AccountGroupID == other.AccountGroupID
			&& InventoryID == other.InventoryID;

		public override bool Equals(object obj) => obj is PMHistoryKey other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(BranchID, ProjectID, TaskID, CostCodeID, AccountGroupID, InventoryID);
	}
}
