/*
 * Hides or unhides whole rows or columns of a range depending on whether each contains only zeros
 * and blanks. ProcessAsync first narrows the range to cells holding formulas or constants, slices
 * it by row or column, and reads a decision for every slice before changing anything. Only when
 * some slice needs action does it open a long-operation indicator and a manual-calculation scope,
 * then apply the decisions. HideOnly mode never unhides; HideAndUnhide also reveals hidden slices
 * that now hold other values.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.Util.EnumerableExtensions;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class HideZeroRanges : IHideZeroRanges
    {
        /// <summary>
        /// Per-slice outcome; the row and column variants are kept separate so ApplyDecision needs
        /// no orientation.
        /// </summary>
        private enum Decision
        {
            EntireRowNeedsUnhiding,
            EntireRowNeedsHiding,
            EntireColumnNeedsUnhiding,
            EntireColumnNeedsHiding,
            NoActionRequired
        }

        private readonly IDoesRangeOnlyContainZeroAndBlankValues _doesRangeOnlyContainZeroAndBlankValues;
        private readonly IGetFormulasAndConstants _getFormulasAndConstants;
        private readonly ISliceByRowOrColumn _sliceByRowOrColumn;
        private readonly Func<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
        private readonly Func<IManualExcelCalculationScope> _manualExcelFunctionCalculationScopeFactory;

        public HideZeroRanges(IDoesRangeOnlyContainZeroAndBlankValues doesRangeOnlyContainZeroAndBlankValues,
            IGetFormulasAndConstants getFormulasAndConstants,
            ISliceByRowOrColumn sliceByRowOrColumn,
            Func<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
            Func<IManualExcelCalculationScope> manualExcelFunctionCalculationScopeFactory)
        {
            _doesRangeOnlyContainZeroAndBlankValues = doesRangeOnlyContainZeroAndBlankValues;
            _getFormulasAndConstants = getFormulasAndConstants;
            _sliceByRowOrColumn = sliceByRowOrColumn;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
            _manualExcelFunctionCalculationScopeFactory = manualExcelFunctionCalculationScopeFactory;
        }


        /// <summary>
        /// A null result from the formulas-and-constants search means there are no cells to judge,
        /// so nothing changes.
        /// </summary>
        public async Task ProcessAsync(Range range, RowsOrColumnsOrientation orientation, HideZeroRangesHidingMode mode, CancellationToken? token = default)
        {
            var rangeToProcess = _getFormulasAndConstants.Find(range);
            if (rangeToProcess is null) return;

            var decisions = _sliceByRowOrColumn.Slice(rangeToProcess, orientation)
                .Select(rowOrColumn => (rowOrColumn, GetDecision(rowOrColumn, orientation, mode)))
                .SideEffect(() => token?.ThrowIfCancellationRequested())
                .ToArray(); // we want to evaluate the decisions, and they're read only operations for Excel, so we can read all to get all decisions, and then modify

            // Skipping here avoids opening the indicator and calculation scopes when nothing would
            // change.
            if (decisions.All(x => x.Item2 == Decision.NoActionRequired))
            {
                return;
            }

            // Both scopes are disposed when the method ends, the calculation scope first since it
            // was opened last.
            await using var longExcelOperation = _indicateLongExcelOperationScopeFactory();
            await using var _ = _manualExcelFunctionCalculationScopeFactory();
            // Cancellation during this loop leaves earlier slices already changed.
            decisions.SideEffect(() => token?.ThrowIfCancellationRequested()).ForEach(pair => ApplyDecision(pair.rowOrColumn, pair.Item2));
        }

        private static void ApplyDecision(Range range, Decision decision)
        {
            // Late binding reaches EntireRow and EntireColumn, whose Hidden values are set as
            // plain booleans.
            dynamic rowOrColumn = range;

            switch (decision)
            {
                case Decision.EntireColumnNeedsHiding:
                    rowOrColumn.EntireColumn.Hidden = true;
                    break;
                case Decision.EntireColumnNeedsUnhiding:
                    rowOrColumn.EntireColumn.Hidden = false;
                    break;
                case Decision.EntireRowNeedsHiding:
                    rowOrColumn.EntireRow.Hidden = true;
                    break;
                case Decision.EntireRowNeedsUnhiding:
                    rowOrColumn.EntireRow.Hidden = false;
                    break;
            }
        }

        /// <summary>
        /// Example with a row: visible and all zero or blank gives hiding; hidden with a nonzero
        /// value gives unhiding only in HideAndUnhide mode; hidden and all zero, or visible with
        /// values, gives no action.
        /// </summary>
        private Decision GetDecision(Range rowOrColumn, RowsOrColumnsOrientation orientation, HideZeroRangesHidingMode mode)
        {
            dynamic rowOrColumnDynamic = rowOrColumn;

            var isRow = orientation == RowsOrColumnsOrientation.Rows;
            var allZeroOrBlank = _doesRangeOnlyContainZeroAndBlankValues.DoesOnlyContainZeroOrBlankValues(rowOrColumn);
            var notAllZeroOrBlank = !allZeroOrBlank; 
            var hideAndUnhide = mode == HideZeroRangesHidingMode.HideAndUnhide;
            if (isRow)
            {
                bool rowIsHidden = (bool)rowOrColumnDynamic.EntireRow.Hidden;
                if (!rowIsHidden && allZeroOrBlank)
                {
                    return Decision.EntireRowNeedsHiding;
                }
                else if (hideAndUnhide && rowIsHidden && notAllZeroOrBlank)
                {
                    return Decision.EntireRowNeedsUnhiding;
                }
                else return Decision.NoActionRequired;
            }
            else
            {
                bool columnIsHidden = (bool)rowOrColumnDynamic.EntireColumn.Hidden;
                if (!columnIsHidden && allZeroOrBlank)
                {
                    return Decision.EntireColumnNeedsHiding;
                }
                else if (hideAndUnhide && columnIsHidden && notAllZeroOrBlank)
                {
                    return Decision.EntireColumnNeedsUnhiding;
                }
                else return Decision.NoActionRequired;
            }
        }
    }
}
