/*
 * General ledger function names held as constants and gathered in All, so that FormulaHelper can
 * recognise formulas that call any of them.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class GlFunctionNames
    {
        /// <summary>
        /// Lookups for accounts, subaccounts, branches, companies and account classes. Each value
        /// is the name as written in a formula, as with ACCOUNTTURNOVER in the FormulaHelper tests.
        /// </summary>
        public const string AccountConsolidationList = "ACCOUNTCONSOLIST";
        public const string AccountName = "ACCOUNTNAME";
        public const string SubaccountName = "SUBACCOUNTNAME";
        public const string AccountType = "ACCOUNTTYPE";
        public const string AccountTurnover = "ACCOUNTTURNOVER";
        public const string AccountTotalDebits = "ACCOUNTTOTALDEBITS";
        public const string AccountTotalCredits = "ACCOUNTTOTALCREDITS";
        public const string AccountBeginningBalance = "ACCOUNTBEGINNINGBALANCE";
        public const string AccountEndingBalance = "ACCOUNTENDINGBALANCE";
        public const string BranchName = "BRANCHNAME";
        public const string CompanyName = "COMPANYNAME";
        public const string BranchList = "BRANCHLIST";
        public const string AccountClassList = "ACCOUNTCLASSLIST";
        public const string AccountClassName = "ACCOUNTCLASSNAME";
        /// <summary>
        /// ACCOUNTCLASS is a prefix of both ACCOUNTCLASSLIST and ACCOUNTCLASSNAME above.
        /// </summary>
        public const string AccountClass = "ACCOUNTCLASS";
        
        /// <summary>
        /// Financial period helpers. FINANCIALPERIOD is itself a prefix of the five other names in
        /// this group.
        /// </summary>
        public const string FinancialPeriodStartDate = "FINANCIALPERIODSTARTDATE";
        public const string FinancialPeriodEndDate = "FINANCIALPERIODENDDATE";
        public const string FinancialPeriodByDate = "FINANCIALPERIODBYDATE";
        public const string FinancialPeriod = "FINANCIALPERIOD";
        public const string FinancialPeriodOffset = "FINANCIALPERIODOFFSET";
        public const string FinancialPeriodList = "FINANCIALPERIODLIST";
        
        /// <summary>
        /// Lists all 21 constants above in declaration order. A constant added without an entry
        /// here is not part of the names FormulaHelper passes to its detector.
        /// </summary>
        public static readonly IReadOnlyList<string> All = new[]
        {
            AccountConsolidationList,
            AccountName,
            SubaccountName,
            AccountType,
            AccountTurnover,
            AccountTotalDebits,
            AccountTotalCredits,
            AccountBeginningBalance,
            AccountEndingBalance,
            BranchName,
            CompanyName,
            BranchList,
            AccountClassList,
            AccountClassName,
            AccountClass,
            FinancialPeriodStartDate,
            FinancialPeriodEndDate,
            FinancialPeriodByDate,
            FinancialPeriod,
            FinancialPeriodOffset,
            FinancialPeriodList
        };
    }
}
