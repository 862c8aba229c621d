/*
 * Keeps worksheet-scoped Excel names that mark ranges whose zero rows or zero columns should be
 * hidden, and reruns that hiding after the workbook recalculates. Callers on the main thread
 * extend or delete these names. After each calculation event, if background processing is enabled,
 * the active workbook's marked ranges are passed to the hide-zero processor. A digest cache keyed
 * by worksheet and orientation lets Forbid mode skip ranges that have not changed. Failures for
 * individual ranges are collected and rethrown together, so one bad range does not stop the rest.
 * Disposing ends the calculation subscription.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class AutoHideZeroRangesService : ManagedDisposableBase, IAutoHideZeroRanges
    {
        /// <summary>
        /// Maps each orientation to the fixed name that marks its ranges. It is used forwards to
        /// choose which name to add, and backwards, by suffix match, to recover the orientation
        /// from a found name.
        /// </summary>
        private static readonly IDictionary<RowsOrColumnsOrientation, string> _autoHideRangeNames = new Dictionary<RowsOrColumnsOrientation, string>
        {
            { RowsOrColumnsOrientation.Rows, AutoHideZeroRowsRangeName },
            { RowsOrColumnsOrientation.Columns, AutoHideZeroColumnsRangeName}
        };

        public const string AutoHideZeroRowsRangeName = "TalbeviaAutoHideZeroRows";
        public const string AutoHideZeroColumnsRangeName = "TalbeviaAutoHideZeroColumns";
        private readonly IDisposable _processLatestSubscription;
        private readonly IGetActiveWorkbook _getActiveWorkbook;
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IAddNamedReferenceToRange _addNamedRange;
        private readonly IGetRangeUnion _getRangeUnion;
        private readonly ISpecializeComException _specializeComException;
        private readonly IFindName _findNamedRange;
        private readonly IGetRangeDigest _getRangeDigest;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        /// <summary>
        /// Holds the last digest that was processed for each worksheet name and orientation. A
        /// missing key reads as null.
        /// </summary>
        private readonly IDictionary<(string, RowsOrColumnsOrientation), int?> _lastRangeDigest = new Dictionary<(string, RowsOrColumnsOrientation), int?>();
        private readonly IHideZeroRanges _hideZeroRanges;

        public AutoHideZeroRangesService(IGetActiveWorkbook getActiveWorkbook, 
            IAddNamedReferenceToRange addNamedRange,
            IGetRangeUnion getRangeUnion,
            IHideZeroRanges hideZeroRanges,
            ISpecializeComException specializeComException,
            IFindName findNamedRangeOnWorksheet,
            IGetRangeDigest getRangeDigest,
            ISafeExcelCalculatedObservable safeExcelCalculatedObservable,
            ISwitchToMacroContext switchToMacroContext,
            IMainThreadAssert mainThreadAssert,
            IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled)
        {
            // Each calculation event starts a Forbid-mode pass over the active workbook, so
            // unchanged ranges are not reprocessed on every recalculation.
            _processLatestSubscription = safeExcelCalculatedObservable.Calculated
                .ProcessLatestIgnoringExceptions(async (_, token) => 
                {
                    // The flag is read when the event fires, so toggling it takes effect on the
                    // next calculation without resubscribing.
                    if (!isBackgroundProcessingEnabled.Value) return;

                    await ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid, token);
                })
                .Subscribe();

            _getActiveWorkbook = getActiveWorkbook;
            _mainThreadAssert = mainThreadAssert;
            _addNamedRange = addNamedRange;
            _getRangeUnion = getRangeUnion;
            _hideZeroRanges = hideZeroRanges;
            _specializeComException = specializeComException;
            _findNamedRange = findNamedRangeOnWorksheet;
            _getRangeDigest = getRangeDigest;
            _switchToMacroContext = switchToMacroContext;
        }

        public void AddToAutoHideUnhide(Range range, RowsOrColumnsOrientation orientation)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            // The indexer throws KeyNotFoundException for any orientation value that is not in the
            // map.
            var rangeName = _autoHideRangeNames[orientation];
            var hideZeroRangesName = _findNamedRange.FindSingleWorksheetScoped(range.Worksheet, rangeName);
            // The first range marked for an orientation on a sheet creates the name. Later ranges
            // widen it to the union of the new range and what the name already refers to. For
            // example, marking A1:A5 and then C1:C5 leaves one name covering both areas.
            if (hideZeroRangesName is null)
            {
                _addNamedRange.AddToOwnWorksheet(range, rangeName);
            }
            else
            {
                hideZeroRangesName.RefersTo = _getRangeUnion.GetUnion(range, hideZeroRangesName.RefersToRange);
            }
        }

        public void ForgetAutoHideRangesOnWorksheet(Worksheet worksheet)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            _findNamedRange.FindAllWorksheetScoped(worksheet, AutoHideZeroRowsRangeName, AutoHideZeroColumnsRangeName)
                .ForEachDelayException(name => name.Delete());
            // Clears the digests for every sheet, not only this one, so the next Forbid pass
            // reprocesses each remaining marked range once.
            _lastRangeDigest.Clear();
        }

        public async Task ProcessAutoHideRangesAsync(Workbook workbook, HideZeroRangesSameRangeRepeatedProcessingMode repeatedProcessingMode, CancellationToken? cancellationToken = default)
        {
            // Enters the macro context before touching the object model, then honours
            // cancellation.
            await _switchToMacroContext.YieldAsync();
            cancellationToken?.ThrowIfCancellationRequested();

            // Resolves every name to its range before the loop starts. A name whose lookup raises
            // a name-not-found COM error is deleted and dropped. Any other COM error propagates
            // out of the method directly, not through the aggregate.
            var autoHideZeroRanges = _findNamedRange.FindAll(workbook, AutoHideZeroRowsRangeName, AutoHideZeroColumnsRangeName)
                .Select(name =>
                {
                    try
                    {
                        return (name.Name, name.RefersToRange); // .RefersToRange is the only thing here that can even in theory throw an exception
                    }
                    catch (COMException ex) when (_specializeComException.Specialize(ex) is NameNotFoundComException)
                    {
                        // This is apparently possible when the name exists but following names collection property update we find it with the new name, even though the old name no longer exists.
                        name.Delete();
                        return default((string, Range)?);
                    }
                })
                .Where(pair => pair is not null)
                .ToArray();

            var exceptions = new List<Exception>();
            foreach (var pair in autoHideZeroRanges)
            {
                try
                {
                    // Re-enters the macro context for each range. A cancellation thrown here is
                    // caught below like any other error, so remaining ranges each record a
                    // cancellation and the method ends with an AggregateException.
                    await _switchToMacroContext.YieldAsync();
                    cancellationToken?.ThrowIfCancellationRequested();

                    var (name, range) = pair!.Value;
                    var worksheetName = range.Worksheet.Name;

                    // Matches by suffix, so a name returned with a sheet prefix still resolves to
                    // its orientation.
                    var orientation = _autoHideRangeNames.First(x => name.EndsWith(x.Value)).Key;
                    var newRangeDigest = _getRangeDigest.GetRangeDigest(range);
                    this._lastRangeDigest.TryGetValue((worksheetName, orientation), out var lastRangeDigest);
                    // With no stored entry, the last digest is null, so a first pass processes the
                    // range unless the new digest is also null.
                    var rangeNotChanged = newRangeDigest == lastRangeDigest;
                    if (rangeNotChanged && repeatedProcessingMode == HideZeroRangesSameRangeRepeatedProcessingMode.Forbid)
                        continue;

                    await _hideZeroRanges.ProcessAsync(range, orientation, cancellationToken);
                    // The digest is stored only once processing has succeeded, so a range whose
                    // processing fails or is cancelled is processed again on the next Forbid pass.
                    _lastRangeDigest[(worksheetName, orientation)] = newRangeDigest;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            // Raised only after every range has been attempted.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }

        public async Task ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode repeatedProcessingMode, CancellationToken? cancellationToken = default)
        {
            await _switchToMacroContext.YieldAsync();
            cancellationToken?.ThrowIfCancellationRequested();
            var activeWorkbook = _getActiveWorkbook.FindActiveWorkbook();
            // No active workbook means there is nothing to process, so the method returns quietly.
            if (activeWorkbook is null) return;

            await ProcessAutoHideRangesAsync(activeWorkbook, repeatedProcessingMode, cancellationToken);
        }

        protected override void OnDispose()
        {
            // Stops the calculation-triggered passes. The other injected services are not released
            // here.
            _processLatestSubscription.Dispose();
        }
    }
}
