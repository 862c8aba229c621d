/*
 * Names of the range expansion functions. FormulaHelper uses All twice: merged with the other
 * groups to detect any Talbevia function, and on its own to mark formulas as un-navigatable. A
 * change here therefore affects both checks.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class RangeExpansionFunctionNames
    {
        public const string ExpandAccountClassRange = "EXPANDACCOUNTCLASSRANGE";
        public const string ExpandAccountGroupRange = "EXPANDACCOUNTGROUPRANGE";
        public const string ExpandAccountRange = "EXPANDACCOUNTRANGE";
        public const string ExpandSubaccountRange = "EXPANDSUBACCOUNTRANGE";
        public const string ExpandBranchRange = "EXPANDBRANCHRANGE";
        public const string ExpandProjectRange = "EXPANDPROJECTRANGE";
        public const string ExpandInventoryItemRange = "EXPANDINVENTORYITEMRANGE";
        public const string ExpandCostCodeRange = "EXPANDCOSTCODERANGE";
        public const string ExpandCompanyRange = "EXPANDCOMPANYRANGE";
        /// <summary>
        /// The history-listing functions have no EXPAND prefix, yet they sit in this group and
        /// receive the same treatment in both FormulaHelper checks.
        /// </summary>
        public const string AccountsAndSubaccountsWithHistory = "ACCOUNTSANDSUBACCOUNTSWITHHISTORY";
        public const string AccountsWithHistory = "ACCOUNTSWITHHISTORY";
        public const string ExpandProjectHistory = "EXPANDPROJECTHISTORY";

        /// <summary>
        /// Lists all 12 constants in declaration order. A name missing from this array is left out
        /// of both FormulaHelper checks.
        /// </summary>
        public static readonly IReadOnlyList<string> All = new[]
        {
            ExpandAccountClassRange,
            ExpandAccountGroupRange,
            ExpandAccountRange,
            ExpandSubaccountRange,
            ExpandBranchRange,
            ExpandProjectRange,
            ExpandInventoryItemRange,
            ExpandCostCodeRange,
            ExpandCompanyRange,
            AccountsAndSubaccountsWithHistory,
            AccountsWithHistory,
            ExpandProjectHistory
        };
    }

}
