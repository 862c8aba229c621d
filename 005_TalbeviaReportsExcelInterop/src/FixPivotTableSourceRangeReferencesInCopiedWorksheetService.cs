/*
 * After worksheets are copied from one workbook into another, this code repoints the source range
 * of each pivot table on the copied sheets. FixAsync pairs each destination worksheet with the
 * source worksheet of the same name, optionally limited to the given tabs, and unprotects it for
 * the duration. Process then splits each pivot's source reference, normalizes cell references to
 * R1C1, and, when the sheet carries a worksheet-scoped blueprint marker name, moves the worksheet
 * part to the destination sheet. TryUpdatePivotCache reuses a matching cache or creates one, and
 * clears the pivot if that fails. A separate check throws when a pivot's source header row
 * contains a dollar sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop
{
    public class FixPivotTableSourceRangeReferencesInCopiedWorksheetService : IFixPivotTableSourceRangeReferencesInCopiedWorksheet
    {
        /// <summary>
        /// Searched for in the first row of each pivot source range by
        /// CheckHasAnyPivotTableSourcingFromHeaderWithUnsupportedSymbols; one hit is enough to
        /// throw.
        /// </summary>
        private static readonly string[] _unsupportedSymbolsInPivotSourceHeader = new[] { "$" };

        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IGetReferenceComponents _getReferenceComponents;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IFindName _findName;
        private readonly IFindNamedRange _findNamedRange;
        private readonly IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet> _unprotectWorksheetScopeFactory;
        private readonly IErrorTelemetry _errorTelemetry;
        private readonly IGetSpillInfo _getSpillInfo;
        private readonly ITelemetry _telemetry;
        /// <summary>
        /// Anchored only at the end, so it matches the trailing reference of text such as "A1:C10".
        /// Because \w includes digits and letters, R1C1 text like "R1C1:R5C3" also matches, which
        /// is why callers test _rcFormulaRegex first.
        /// </summary>
        private readonly Regex _a1FormulaRegex = new Regex(@"(\w+\d+):?(\w+\d+)?$", RegexOptions.Compiled);
        /// <summary>
        /// The row part is optional, so column-only text such as "C3" matches too;
        /// GetUpdatedPivotCache looks for an 'R' in the match to tell the two cases apart.
        /// </summary>
        private readonly Regex _rcFormulaRegex = new Regex(@"((R\d+)?C\d+):?((R\d+)?C\d+)?$", RegexOptions.Compiled);

        public FixPivotTableSourceRangeReferencesInCopiedWorksheetService(
            ISwitchToMacroContext switchToMacroContext,
            IGetReferenceComponents getReferenceComponents,
            IGetExcelApplication getExcelApplication,
            IFindName findName,
            IFindNamedRange findNamedRange,
            IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet> unprotectWorksheetScopeFactory,
            IErrorTelemetry errorTelemetry,
            IGetSpillInfo getSpillInfo,
            ITelemetry telemetry)
        {
            _switchToMacroContext = switchToMacroContext;
            _getReferenceComponents = getReferenceComponents;
            _getExcelApplication = getExcelApplication;
            _findName = findName;
            _findNamedRange = findNamedRange;
            _unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
            _errorTelemetry = errorTelemetry;
            _getSpillInfo = getSpillInfo;
            _telemetry = telemetry;
        }

        public async Task FixAsync(
            Workbook sourceWorkbook,
            Workbook destinationWorkbook,
            IReadOnlyCollection<string> tabs = null)
        {
            // An empty filter means no filtering: every destination sheet that has a same-named
            // source sheet is processed.
            if (tabs == null)
                tabs = Array.Empty<string>();

            // One scope covers the whole loop, so slicers stay disconnected until every worksheet
            // is done, and are disposed even if an exception escapes.
            using var disconnectSlicersScope = new TemporarilyDisconnectSlicersFromPivotTablesScope(destinationWorkbook);
            foreach (Worksheet destinationWorksheet in destinationWorkbook.Worksheets)
            {
                // Exact ordinal name match; destination sheets with no counterpart in the source
                // workbook are skipped.
                Worksheet sourceWorksheet = sourceWorkbook.Worksheets.OfType<Worksheet>().SingleOrDefault(x => x.Name == destinationWorksheet.Name);
                if (sourceWorksheet == null || (tabs.Any() && !tabs.Contains(sourceWorksheet.Name)))
                    continue;

                // Declared inside the loop, so each sheet's unprotect scope is disposed at the end
                // of its own iteration, before the next sheet is unprotected.
                await using var unprotectScope = await _unprotectWorksheetScopeFactory.CreateAsync(destinationWorksheet);

                await _switchToMacroContext.YieldAsync();
                foreach (dynamic pivot in destinationWorksheet.PivotTables())
                {
                    PivotTable pivotTable = pivot;
                    // A failing pivot is reported and swallowed, so the remaining pivots on this
                    // sheet and later sheets are still processed.
                    try
                    {
                        Process(sourceWorksheet, destinationWorksheet, pivotTable);
                    }
                    catch (Exception ex)
                    {
                        _errorTelemetry.TrackErrorIfNeeded(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Text that does not match the R1C1 pattern is returned unchanged; matching text is
        /// converted from R1C1 to A1 by Excel, e.g. absolute "R1C1:R10C3" becomes "$A$1:$C$10".
        /// </summary>
        public string ConvertFormulaToA1StyleIfNeeded(string formula)
        {
            dynamic result = _rcFormulaRegex.IsMatch(formula) ? _getExcelApplication.Application.ConvertFormula(
                    formula,
                    XlReferenceStyle.xlR1C1,
                    XlReferenceStyle.xlA1,
                    Type.Missing,
                    Type.Missing)
                : formula;
            return result;
        }

        private void Process(
            Worksheet sourceWorksheet,
            Worksheet destinationWorksheet,
            PivotTable pivotTable)
        {
            // Pivots without a range source are left as they are.
            var sourceData = pivotTable.FindSourceRangeReference();
            if (sourceData == null)
                return;

            var pivotInfo = new PivotTableInfo(pivotTable, sourceData);

            ReferenceComponentsInfo components = _getReferenceComponents.Get(sourceData);

            // if the sourcedata is not for this workbook we skip this one
            Workbook sourceWorkbook = (Workbook)sourceWorksheet.Parent;
            string workbookName = sourceWorkbook.Name;
            // With no filename part, the null-conditional gives null, null == false is false, and
            // processing continues; only a filename not containing the source workbook name, as a
            // substring, is skipped.
            if (components.Filename?.Contains(workbookName) == false)
                return;

            (string rangeNameOrReference, bool isNamedRangeReference) = NormalizeCellReferenceFormatIfNeeded(components.UnqualifiedReference);

            // The marker is read from the destination sheet. Without it, no worksheet reassignment
            // happens, but the cache may still need updating because the reference can still name
            // another sheet.
            string blueprintSourceWorksheetName = _findName.FindSingleWorksheetScoped(destinationWorksheet, "TalbeviaBlueprintSourceWorksheet")?.RefersTo as string;
            if (blueprintSourceWorksheetName == null)
            {
                TryUpdatePivotCache(pivotInfo, components, destinationWorksheet); // we still might need to adjust range name because it refers to a different book/worksheet
                return;
            }

            // RefersTo holds formula text, so the leading '=' is removed before comparing it with
            // plain worksheet names.
            blueprintSourceWorksheetName = blueprintSourceWorksheetName.TrimStart('=').UnquoteIfNeeded();
            components = ReassignWorksheetIfPivotTableSourcesFromBlueprint(
                components,
                blueprintSourceWorksheetName,
                isNamedRangeReference,
                rangeNameOrReference,
                sourceWorkbook,
                sourceWorksheet,
                destinationWorksheet);

            // components now carries either the destination sheet or the sheet that owns a
            // resolved name, and the cache is rebuilt from that.
            TryUpdatePivotCache(pivotInfo, components, destinationWorksheet);
        }


        /// <summary>
        /// Stops at the first pivot whose source header row contains an unsupported symbol; pivots
        /// without a range source are skipped.
        /// </summary>
        public void CheckHasAnyPivotTableSourcingFromHeaderWithUnsupportedSymbols(
            Workbook sourceWorkbook
            )
        {
            foreach (Worksheet sourceWorksheet in sourceWorkbook.Worksheets)
            {
                foreach (dynamic pivot in sourceWorksheet.PivotTables())
                {
                    PivotTable pivotTable = pivot;
                    var sourceData = pivotTable.FindSourceRangeReference();
                    if (sourceData == null)
                        continue;

                    ReferenceComponentsInfo components = _getReferenceComponents.Get(sourceData);
                    Worksheet pivotSourceWorksheet = sourceWorkbook.Worksheets[components.WorksheetName];
                    // The reference is converted to A1 because it is passed to Range[] next.
                    string pivotSourceReference = ConvertFormulaToA1StyleIfNeeded(components.UnqualifiedReference);
                    // Rows[1] of the source range is its header row.
                    Range pivotSourceHeader = pivotSourceWorksheet.Range[pivotSourceReference, Type.Missing].Rows[1, Type.Missing];
                    // Find returns null when nothing is found, so any non-null result means the
                    // symbol is present.
                    bool hasUnsupportedSymbols = _unsupportedSymbolsInPivotSourceHeader.Any(symbol => pivotSourceHeader.Find(
                        symbol,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        XlSearchDirection.xlNext,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing) != null);
                    if (hasUnsupportedSymbols)
                        throw new PivotTableSourcesFromHeaderWithUnsupportedSymbolsException(pivotTable, _unsupportedSymbolsInPivotSourceHeader);
                }
            }
        }

        /// <summary>
        /// True when the text matches neither the R1C1 nor the A1 pattern, so it is treated as a
        /// range name.
        /// </summary>
        public bool IsNamedRangeReference(string rangeNameOrReference)
        {
            (var _, bool isNamedRangeReference) = NormalizeCellReferenceFormatIfNeeded(rangeNameOrReference);
            return isNamedRangeReference;
        }

        /// <summary>
        /// Returns the reference in R1C1 style plus a flag that is true only for names. R1C1 text
        /// is returned as is, A1 text such as "A1:C10" is converted by Excel, and anything else,
        /// e.g. "Sales", is passed back untouched with true.
        /// </summary>
        private (string, bool) NormalizeCellReferenceFormatIfNeeded(string rangeNameOrReference)
        {
            if (_rcFormulaRegex.IsMatch(rangeNameOrReference))
                return (rangeNameOrReference, false);

            if (_a1FormulaRegex.IsMatch(rangeNameOrReference))
            {
                dynamic converted = _getExcelApplication.Application.ConvertFormula(
                    rangeNameOrReference,
                    XlReferenceStyle.xlA1,
                    XlReferenceStyle.xlR1C1);
                return (converted, false);
            }

            return (rangeNameOrReference, true);
        }

        /// <summary>
        /// Three cases: the reference's sheet is the blueprint, so it moves to the destination
        /// sheet; there is no sheet part, so it resolves through a workbook-scoped name; or it
        /// already names another sheet and stays unchanged.
        /// </summary>
        private ReferenceComponentsInfo ReassignWorksheetIfPivotTableSourcesFromBlueprint(
                ReferenceComponentsInfo components,
                string blueprintSourceWorksheetName,
                bool isNamedRangeReference,
                string rangeNameOrReference,
                Workbook sourceWorkbook,
                Worksheet sourceWorksheet,
                Worksheet destinationWorksheet)
        {
            if (components.WorksheetName == blueprintSourceWorksheetName)
            {
                return components with { WorksheetName = destinationWorksheet.Name };
            }

            if (components.WorksheetName == null)
            {
                // see if the range-name actually refers to a range on the blueprint
                Range referencedRange = _findNamedRange.FindSingleWorkbookScoped(
                    sourceWorkbook,
                    rangeNameOrReference.TrimEnd('#'));
                if (isNamedRangeReference)
                {
                    string worksheetName = referencedRange?.Worksheet?.Name;
                    if (worksheetName == blueprintSourceWorksheetName)
                    {
                        // The name's A1 address is looked up on the source worksheet; if that
                        // range spills, the spilled extent replaces the name's own range in the
                        // new reference.
                        SpillInfo spillInfo = _getSpillInfo.Find(sourceWorksheet.Range[
                                referencedRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1],
                                Type.Missing]);

                        string targetWorksheetName = destinationWorksheet.Name;
                        return components with
                        {
                            WorksheetName = targetWorksheetName,
                            UnqualifiedReference = (spillInfo?.SpillingToRange ?? referencedRange).Address[Type.Missing, Type.Missing, XlReferenceStyle.xlR1C1]
                        };

                    }
                }

                // Reached when the name lives on another sheet or the text was not a name. The
                // worksheet part becomes the owning sheet, or null when no name was found, which
                // ShouldUpdatePivotCache treats as an unqualified reference.
                return components with
                {
                    WorksheetName = referencedRange?.Worksheet?.Name
                };
            }

            return components;
        }

        /// <summary>
        /// Ordinal and case-sensitive, so "Data!R1C1" and "data!R1C1" differ and would trigger an
        /// update.
        /// </summary>
        private static bool ArePivotSourcesEqual(string pivotSource1, string pivotSource2)
        {
            return pivotSource1.Equals(pivotSource2, StringComparison.Ordinal);
        }

        /// <summary>
        /// Tries the unqualified, unquoted and quoted forms in turn; on a mismatch sourceData keeps
        /// the last form built. Example: sheet "Data", reference "R1C1:R10C3", pivot source
        /// "'Data'!R1C1:R10C3" gives false at the quoted step, while a pivot source on "Other"
        /// gives true with "'Data'!R1C1:R10C3".
        /// </summary>
        private static bool ShouldUpdatePivotCache(PivotTableInfo pivotInfo, ReferenceComponentsInfo components, out string sourceData)
        {
            var pivotSourceReference = pivotInfo.SourceRangeReference;
            if (components.WorksheetName == null)
            {
                sourceData = components.UnqualifiedReference;
                return !ArePivotSourcesEqual(sourceData, pivotSourceReference);
            }

            sourceData = components.WorksheetName + "!" + components.UnqualifiedReference;
            if (ArePivotSourcesEqual(sourceData, pivotSourceReference))
                return false;

            sourceData = "'" + components.WorksheetName + "'!" + components.UnqualifiedReference;
            return !ArePivotSourcesEqual(sourceData, pivotSourceReference);
        }

        private void TryUpdatePivotCache(PivotTableInfo pivotInfo, ReferenceComponentsInfo components, Worksheet destinationWorksheet)
        {
            if (!ShouldUpdatePivotCache(pivotInfo, components, out string sourceData))
                return;
            try
            {
                dynamic copiedWorkbook = destinationWorksheet.Parent;
                PivotCaches pivotCaches = copiedWorkbook.PivotCaches();
                // Reusing a cache whose source text already equals sourceData avoids creating a
                // duplicate cache for pivots that share a source.
                PivotCache existingCache = pivotCaches.Cast<PivotCache>().FirstOrDefault(x => x.FindSourceRangeReference()?.Equals(sourceData) ?? false);
                if (existingCache != null)
                    pivotInfo.PivotTable.CacheIndex = existingCache.Index;
                else
                {
                    PivotCache updatedCache = GetUpdatedPivotCache(sourceData, pivotCaches);
                    pivotInfo.PivotTable.ChangePivotCache(updatedCache);
                }
            }
            catch (Exception ex)
            {
                _errorTelemetry.TrackErrorIfNeeded(ex);
                // fixing pivot cache failed, let's remove the pivot
                try
                {
                    // On failure, the pivot's cells are cleared and up to five cells of the
                    // intended source, resolved on the destination sheet, are traced for
                    // diagnosis.
                    pivotInfo.PivotTable.TableRange1.Clear();
                    _telemetry.Instance.TrackTrace("Reassigning of the pivot source data failed. The next trace should be the data that we attempted to assign");
                    foreach (Range cell in destinationWorksheet.Range[components.UnqualifiedReference, Type.Missing].Cells.Cast<Range>().Take(5))
                        _telemetry.Instance.TrackTrace(Convert.ToString(cell.Value2));

                    _telemetry.Instance.TrackTrace("Clearing up the pivot table since its source range is not available");
                } catch
                {
                    // best effort: operation might fail if the destinationWorksheet is protected - let's swallow such exception
                    // to not obscure the actual exception that got us here
                }
            }
        }

        /// <summary>
        /// Only column-only R1C1 matches such as "C3" are converted, from R1C1 to A1; references
        /// containing a row part and text matching neither form pass to Create unchanged.
        /// </summary>
        private PivotCache GetUpdatedPivotCache(string sourceData, PivotCaches pivotCaches)
        {
            if (_rcFormulaRegex.IsMatch(sourceData))
            {
                if (_rcFormulaRegex.Match(sourceData).Value.Contains('R'))
                {
                    // we're already in the R1C1 format so no need to convert anything
                }
                else
                {
                    dynamic converted = _getExcelApplication.Application.ConvertFormula(
                        sourceData,
                        XlReferenceStyle.xlR1C1,
                        XlReferenceStyle.xlA1);
                    sourceData = converted;
                }
            }

            // xlDatabase makes the cache read a worksheet range given as reference text.
            return pivotCaches.Create(XlPivotTableSourceType.xlDatabase, sourceData);
        }
    }
}
