/*
 * Lists the distinct entries that have history in a span of financial periods, either as single
 * values or as pairs, behind two Excel function interfaces. Both explicit interface methods
 * forward to one private ComputeAsync and differ only in the aggregation flag they pass. That
 * method checks the period arguments, resolves the periods, reads the include-inactive flag,
 * queries the matching combinations, trims them and returns them deduplicated and sorted. When no
 * periods or no combinations are found, the result is a single-cell #N/A matrix rather than an
 * exception.
 */
using ExcelDna.Integration;
using System;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.GeneralLedger;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    public class AccountsAndSubaccountsWithHistoryFunctionComputer : IAccountsAndSubaccountsWithHistoryFunctionComputer, IAccountsWithHistoryFunctionComputer
    {
        public AccountsAndSubaccountsWithHistoryFunctionComputer(ICoerceExcelParameterValueToBoolean coerceExcelParameterValueToBoolean,
            IGetFinancialPeriodsWithinInterval getFinancialPeriodsWithinInterval,
            IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval getCombinationsWithActivityOrBalanceInPeriodInterval,
            IEnsureArgumentSpecified ensureArgumentSpecified)
        {
            _coerceExcelParameterValueToBoolean = coerceExcelParameterValueToBoolean;
            _getFinancialPeriodsWithinInterval = getFinancialPeriodsWithinInterval;
            _getCombinationsWithActivityOrBalanceInPeriodInterval = getCombinationsWithActivityOrBalanceInPeriodInterval;
            _ensureArgumentSpecified = ensureArgumentSpecified;
        }

        /// <summary>
        /// Passing true collapses results to the distinct third tuple fields, so several
        /// combinations sharing that field yield one row.
        /// </summary>
        Task<object[,]> IAccountsWithHistoryFunctionComputer.ComputeAsync(string ledgerRange, 
            string branchRange,
            string accountRange,
            string subaccountRange,
            IFunctionArgument<string> startPeriodInclusive,
            IFunctionArgument<string> endPeriodInclusive,
            IFunctionArgument<object> shouldIncludeInactive)
        {
            return ComputeAsync(ledgerRange, branchRange, accountRange, subaccountRange, startPeriodInclusive, endPeriodInclusive, shouldIncludeInactive, true);
        }

        /// <summary>
        /// Passing false keeps each distinct pair of the third and fourth tuple fields as its own
        /// row.
        /// </summary>
        Task<object[,]> IAccountsAndSubaccountsWithHistoryFunctionComputer.ComputeAsync(string ledgerRange,
            string branchRange,
            string accountRange,
            string subaccountRange,
            IFunctionArgument<string> startPeriodInclusive,
            IFunctionArgument<string> endPeriodInclusive,
            IFunctionArgument<object> shouldIncludeInactive)
        {
            return ComputeAsync(ledgerRange, branchRange, accountRange, subaccountRange, startPeriodInclusive, endPeriodInclusive, shouldIncludeInactive, false);
        }

        private async Task<object[,]> ComputeAsync(string ledgerRange,
            string branchRange,
            string accountRange,
            string subaccountRange,
            IFunctionArgument<string> startPeriodInclusive,
            IFunctionArgument<string> endPeriodInclusive,
            IFunctionArgument<object> shouldIncludeInactive,
            bool shouldAggregateSubaccounts)
        {
            // Both bounds are checked before their Value is read on the next line.
            _ensureArgumentSpecified.EnsureSpecified(startPeriodInclusive);
            _ensureArgumentSpecified.EnsureSpecified(endPeriodInclusive);

            var periods = await _getFinancialPeriodsWithinInterval.GetFinancialPeriodsInRangeAsync(startPeriodInclusive.Value, endPeriodInclusive.Value);
            if (!periods.Any())
                return new object[,] {{ ExcelError.ExcelErrorNA }};

            // The default of true is passed here, so the inactive filter falls back to including
            // inactive entries.
            var shouldIncludeInactiveFilter = _coerceExcelParameterValueToBoolean.CoerceToBooleanWithDefault(shouldIncludeInactive, true);

            // Only the first and last elements of the period sequence are passed, so the queried
            // interval is taken from its two ends.
            var combinations = await _getCombinationsWithActivityOrBalanceInPeriodInterval.GetAsync(ledgerRange,
                branchRange,
                accountRange,
                subaccountRange,
                periods.First(),
                periods.Last(),
                shouldIncludeInactiveFilter.Value);

            // TrimEnd removes trailing whitespace, so "1000\t" and "1000" become equal and merge
            // in the Distinct below; this projection is lazy and is enumerated again by Any and by
            // the final query.
            var combinationsWithoutTrailingTabs = combinations.Select(tuple => (tuple.Item1, tuple.Item2, tuple.Item3.TrimEnd(), tuple.Item4.TrimEnd()));
            if (!combinationsWithoutTrailingTabs.Any())
                return new object[,] {{ ExcelError.ExcelErrorNA }};

            // Distinct uses default case-sensitive equality while the pair ordering ignores case,
            // so ("ab","x") and ("AB","x") stay as two rows that sort next to each other;
            // duplicates such as two ("1000","A") entries and one ("1000","B") give two rows.
            return shouldAggregateSubaccounts
                ? combinationsWithoutTrailingTabs.Select(tuple => tuple.Item3).Distinct().SortedAscending().AsObjectMatrixColumn()
                : combinationsWithoutTrailingTabs.Select(tuple => (tuple.Item3, tuple.Item4)).Distinct().OrderBy(tuple => tuple.Item1, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(tuple => tuple.Item2, StringComparer.OrdinalIgnoreCase).AsObjectMatrixColumn();
        }

        private readonly ICoerceExcelParameterValueToBoolean _coerceExcelParameterValueToBoolean;
        private readonly IGetFinancialPeriodsWithinInterval _getFinancialPeriodsWithinInterval;
        private readonly IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval _getCombinationsWithActivityOrBalanceInPeriodInterval;
        private readonly IEnsureArgumentSpecified _ensureArgumentSpecified;
    }
}
