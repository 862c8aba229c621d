using System;

namespace Talbevia.Reports
{
    /// <summary>
    /// Identifies the general ledger history of one ledger, branch, account and subaccount. Zero
    /// stands for "any" in the summary keys of the history segments. The connection identifier is
    /// null in the keys of a connection's own cache; the drilldown sets it to keep rows of different
    /// connections apart.
    /// </summary>
    public readonly struct GLHistoryKey : IEquatable<GLHistoryKey>
    {
        public GLHistoryKey(int ledgerID, int branchID, int accountID, int subaccountID)
            : this(null, ledgerID, branchID, accountID, subaccountID)
        {
        }

        public GLHistoryKey(string connectionIdentifier, int ledgerID, int branchID, int accountID, int subaccountID)
        {
            ConnectionIdentifier = connectionIdentifier;
            LedgerID = ledgerID;
            BranchID = branchID;
            AccountID = accountID;
            SubaccountID = subaccountID;
        }

        public string ConnectionIdentifier { get; }

        public int LedgerID { get; }

        public int BranchID { get; }

        public int AccountID { get; }

        public int SubaccountID { get; }

        public bool Equals(GLHistoryKey other) =>
            string.Equals(ConnectionIdentifier, other.ConnectionIdentifier, StringComparison.Ordinal)
            && LedgerID == other.LedgerID
            && BranchID == other.BranchID
            && AccountID == other.AccountID
            && SubaccountID == other.SubaccountID;

        public override bool Equals(object obj) => obj is GLHistoryKey other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(ConnectionIdentifier, LedgerID, BranchID, AccountID, SubaccountID);
    }
}
