/*
 * Turns off a worksheet's active auto filter for the life of a scope and reapplies it when the
 * scope is disposed. ActivateIfNeeded, which must run on the main thread, reads each active
 * filter's column, operator and criteria into a list, remembers the worksheet and the filter's
 * header-row address, and then either removes the filter or, for a filter on a ListObject, shows
 * all rows. OnDisposeAsync awaits the macro-context switch and replays the recorded filters on
 * that header row. If no active filter was recorded, the worksheet is not remembered and disposal
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Logging;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class DisableAndRestoreAutoFilterScope : ManagedAsyncDisposableBase,
        IDisableAndRestoreAutoFilterScope
    {
        /// <summary>
        /// One entry per active filter column, in column order; filled by ActivateIfNeeded and
        /// replayed on disposal.
        /// </summary>
        private readonly List<AutoFilterInfo> _filterInfos = new List<AutoFilterInfo>();
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IErrorTelemetry _errorTelemetry;
        private readonly IDebugLogger _debugLogger;
        /// <summary>
        /// Address of the first row of the filter range, captured at activation; every restore call
        /// goes through this range.
        /// </summary>
        private string _autoFilterRangeAddress = string.Empty;
        /// <summary>
        /// Stays null until at least one active filter has been recorded; disposal treats null as
        /// nothing to restore.
        /// </summary>
        private Worksheet _activatedForWorksheet;

        public DisableAndRestoreAutoFilterScope(IMainThreadAssert mainThreadAssert,
            ISwitchToMacroContext switchToMacroContext,
            IErrorTelemetry errorTelemetry,
            IDebugLogger debugLogger)
        {
            this._mainThreadAssert = mainThreadAssert;
            this._switchToMacroContext = switchToMacroContext;
            this._errorTelemetry = errorTelemetry;
            this._debugLogger = debugLogger;
        }

        public void ActivateIfNeeded(Worksheet worksheet)
        {
            this._mainThreadAssert.EnsureThreadIsMain();

            // A repeated call for the same worksheet passes this check; a call for a different
            // worksheet after activation throws.
            if (this._activatedForWorksheet != null && this._activatedForWorksheet != worksheet)
            {
                throw new InvalidOperationException(
                    "this scope can only be activated once for a single worksheet");
            }

            // A worksheet without an auto filter leaves the scope unactivated.
            var autoFilter = worksheet.AutoFilter;

            if (autoFilter == null)
            {
                return;
            }

            // The index from ForEach is zero-based over Filters, while Range.AutoFilter expects a
            // one-based field number, so the third filter (index 2) is stored and restored as
            // field 3.
            autoFilter
                .Filters
                .Cast<Filter>()
                .ForEach(
                    (filter, index)
                        =>
                    {
                        // Columns in the filter range that have no criteria set are skipped and
                        // are not reapplied on disposal.
                        if (!filter.On)
                        {
                            return;
                        }

                        object criteriaValue2 = null;
                        // ReSharper disable once CompareOfFloatsByEqualityOperator
                        if (filter.Operator != default)
                        {
                            try
                            {
                                // in values such as xlBetween, Criteria1 contains the first value
                                criteriaValue2 = filter.Criteria2;
                            }
                            catch (Exception exc)
                            {
                                this._debugLogger.WriteLine("Ignoring exception: {0}", exc);
                                // this can throw an exception with message "Cannot convert the specified argument to the desired type."
                                // if the filter isn't of type 'Between'
                            }
                        }

                        try
                        {
                            this._filterInfos.Add(
                                new AutoFilterInfo
                                {
                                    ColumnIndex = index + 1,
                                    Criteria1 = filter.Operator == XlAutoFilterOperator.xlFilterCellColor
                                        ? filter.Criteria1.Color
                                        : filter.Criteria1,
                                    // ReSharper disable once CompareOfFloatsByEqualityOperator
                                    FilterOperator = filter.Operator != default ? filter.Operator : (XlAutoFilterOperator?)null,
                                    Criteria2 = criteriaValue2,
                                });
                        }
                        catch (Exception exc)
                        {
                            // If any value cannot be read, the error is reported and the
                            // worksheet's auto filter is switched off, but the remaining filters
                            // are still visited.
                            var ex = new CouldNotReadAutoFilterInfoException(worksheet.Name, exc);
                            this._errorTelemetry.TrackErrorIfNeeded(ex);
                            this._debugLogger.WriteLine($"{ex}");
                            worksheet.AutoFilterMode = false;
                        }
                    });

            // _activatedForWorksheet is only set after this point, so with no entries
            // OnDisposeAsync has nothing to reapply.
            if (!this._filterInfos.Any())
            {
                return;
            }

            this._activatedForWorksheet = worksheet;
            // Rows[1] is the header row of the filter range; it is recorded before the filter is
            // removed below.
            this._autoFilterRangeAddress = autoFilter.Range.Rows[1].Address;

            // this is meant for optimization, but showing all data before unchecking an auto filter removes 
            // the gaps you could normally see in that scenario.
            // E.g. 
            // 1. you have a data set with some rows filtered out
            // 2. you uncheck the auto filter and you see a gap in row numbers where the filtered rows were
            //
            // check the `if` condition below for a workaround when the auto filter in on a ListObject
            if (autoFilter.Range.ListObject == null)
            {
                this._activatedForWorksheet.AutoFilterMode = false;
            }
            else
            {
                // On a ListObject the filter stays in place with every row shown, so the restore
                // reapplies criteria to the table's existing filter.
                autoFilter.ShowAllData();
            }
        }

        protected override async Task OnDisposeAsync()
        {
            if (this._activatedForWorksheet != null)
            {
                // Awaits the macro-context switch first, so the reapplying Excel calls below run
                // after it.
                await this._switchToMacroContext.YieldAsync();

                this._filterInfos.ForEach(filterInfo =>
                {
                    // The overload follows what was recorded: with no operator only the criteria
                    // is passed, with an operator but no Criteria2 the operator is added, and with
                    // both all four arguments are passed.
                    if (filterInfo.FilterOperator == null)
                    {
                        this._activatedForWorksheet.Range[this._autoFilterRangeAddress].AutoFilter(
                            filterInfo.ColumnIndex,
                            filterInfo.Criteria1);
                    }
                    else if (filterInfo.Criteria2 == null)
                    {
                        this._activatedForWorksheet.Range[this._autoFilterRangeAddress].AutoFilter(
                            filterInfo.ColumnIndex,
                            filterInfo.Criteria1,
                            filterInfo.FilterOperator.Value);
                    }
                    else
                    {
                        this._activatedForWorksheet.Range[this._autoFilterRangeAddress].AutoFilter(
                            filterInfo.ColumnIndex,
                            filterInfo.Criteria1,
                            filterInfo.FilterOperator.Value,
                            filterInfo.Criteria2);
                    }
                });
            }
        }

        /// <summary>
        /// Snapshot of one filter column: its one-based field number, its first criteria (a colour
        /// value for cell-colour filters), its operator or null, and its second criteria or null.
        /// </summary>
        private struct AutoFilterInfo
        {
            public int ColumnIndex;
            public object Criteria1;
            public XlAutoFilterOperator? FilterOperator;
            public object Criteria2;
        }
    }
}
