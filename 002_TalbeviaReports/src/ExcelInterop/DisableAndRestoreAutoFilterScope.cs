/*
 * Removes a worksheet's AutoFilter for a while and puts it back when the scope is disposed.
 * ActivateIfNeeded runs on the main thread. It records the column, criteria and operator of each
 * filter that is turned on, stores the filter range's A1 address, and then switches AutoFilterMode
 * off. OnDisposeAsync later re-applies each recorded filter to that same address. The sheet
 * reference, the address and the filter list are the state the two steps share. If no filter was
 * on, nothing is recorded and disposal does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.EnumerableExtensions;
using Talbevia.Reports.Util.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop
{
    public class DisableAndRestoreAutoFilterScope :
        ManagedAsyncDisposableBase,
        IDisableAndRestoreAutoFilterScope
    {
        /// <summary>
        /// Set only after at least one turned-on filter was recorded. Disposal uses it as the sign
        /// that filters must be restored.
        /// </summary>
        private Worksheet? _activatedForWorksheet;
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private string _autoFilterRangeAddress = string.Empty;
        private readonly List<AutoFilterInfo> _filterInfos = new();

        public DisableAndRestoreAutoFilterScope(
            IMainThreadAssert mainThreadAssert,
            ISwitchToMacroContext switchToMacroContext)
        {
            _mainThreadAssert = mainThreadAssert;
            _switchToMacroContext = switchToMacroContext;
        }
        
        public void ActivateIfNeeded(Worksheet sheet)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            // A second activation with a different sheet throws. A second call with the same sheet
            // passes this check.
            if (_activatedForWorksheet != null && !ReferenceEquals(_activatedForWorksheet, sheet))
            {
                throw new ImpossibleExecutionFlowException(
                    "this scope can only be activated once for a single worksheet");
            }

            // Null when the sheet has no AutoFilter, in which case nothing is recorded and the
            // sheet is left as it is.
            AutoFilter? worksheetAutoFilter = sheet.AutoFilter;

            if (worksheetAutoFilter == null)
            {
                return;
            }

            worksheetAutoFilter
                .Filters
                .Cast<Filter>()
                .ForEach((filter, index) =>
                {
                    // A filter that is not on has nothing to restore, but it still counts toward
                    // the positions of the later columns.
                    if (!filter.On)
                    {
                        // Skip the filters that are not turned on
                        return;
                    }

                    // Calculate the filter column of the specific filter
                    // within the autofilter box

                    // retrieve criteria

                    object? criteria2 = null;

                    // An Operator of 0 is treated as no operator. Criteria2 is read only when an
                    // operator is set; if reading it throws, it stays null and the restore uses
                    // the overload without a second criterion.
                    if (filter.Operator != 0)
                    {
                        try
                        {
                            criteria2 = filter.Criteria2;
                        }
                        catch
                        {
                        }
                    }

                    // Field numbers for Range.AutoFilter count from 1 within the filter range, so
                    // the stored column is the ForEach position plus one.
                    _filterInfos.Add(new AutoFilterInfo
                    {
                        ColumnIndex = index + 1,
                        Criteria1 = filter.Criteria1,
                        FilterOperator = filter.Operator == 0
                            ? null
                            : filter.Operator,
                        Criteria2 = criteria2
                    });
                });

            // When every filter is off, the method returns before storing the sheet, so disposal
            // later skips the restore.
            if (!_filterInfos.Any())
            {
                // Nothing to do if there were no filters
                return;
            }

            _activatedForWorksheet = sheet;

            // Store range address of the original autofilters
            _autoFilterRangeAddress = worksheetAutoFilter.Range.Address[
                Type.Missing, Type.Missing, XlReferenceStyle.xlA1];

            // Clear any active filters
            _activatedForWorksheet.AutoFilterMode = false;
        }
        
        protected async override Task OnDisposeAsync()
        {
            if (_activatedForWorksheet != null)
            {
                // Moves to the macro context before the COM calls that re-create the filters.
                await _switchToMacroContext.YieldAsync();

                foreach (var filterInfo in _filterInfos)
                {
                    // Picks the Range.AutoFilter overload from what was recorded: criteria only,
                    // criteria with an operator, or both criteria with an operator. Every call
                    // targets the same stored range, one column at a time.
                    if (!filterInfo.FilterOperator.HasValue)
                    {
                        _activatedForWorksheet
                            .Range[_autoFilterRangeAddress]
                            .AutoFilter(
                                filterInfo.ColumnIndex,
                                filterInfo.Criteria1);
                    }
                    else
                    {
                        Range targetRange = _activatedForWorksheet
                            .Range[_autoFilterRangeAddress];

                        if (filterInfo.Criteria2 == null)
                        {
                            targetRange.AutoFilter(
                                filterInfo.ColumnIndex,
                                filterInfo.Criteria1,
                                filterInfo.FilterOperator.Value);
                        }
                        else
                        {
                            targetRange.AutoFilter(
                                filterInfo.ColumnIndex,
                                filterInfo.Criteria1,
                                filterInfo.FilterOperator.Value,
                                filterInfo.Criteria2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One recorded filter: the 1-based column within the filter range, the first criteria, an
        /// optional operator and an optional second criteria.
        /// </summary>
        private struct AutoFilterInfo
        {
            public int ColumnIndex;
            public object? Criteria1;
            public XlAutoFilterOperator? FilterOperator;
            public object? Criteria2;
        }
    }
}
