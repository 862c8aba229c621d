/*
 * Records worksheet-scoped defined names that mark the areas whose zero rows or zero columns
 * should be hidden, then walks every such name in a workbook and hides the zeros in each area.
 * MarkAsAutoHideUnhide creates or repoints a name, and ForgetAutoHideRangesOnWorksheet deletes a
 * sheet's names and cached digests. Processing computes a digest per area and can skip areas whose
 * digest matches the last successful run. The digest cache, keyed by worksheet name and
 * orientation, is shared by these methods. Failures in single areas are collected and rethrown
 * together after all areas have been tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public class AutoHideZeroRangesProcessor : IAutoHideZeroRangesProcessor
{
	public const string AutoHideZeroRowsRangeName = "TalbeviaAutoHideZeroRows";
	public const string AutoHideZeroColumnsRangeName = "TalbeviaAutoHideZeroColumns";

	/// <summary>
	/// Besides naming new marks, this map is searched in reverse to recover an area's orientation
	/// from the suffix of its defined name.
	/// </summary>
	private static readonly IDictionary<RowsOrColumnsOrientation, string> _autoHideRangeNames =
		new Dictionary<RowsOrColumnsOrientation, string> {
			{ RowsOrColumnsOrientation.Rows, AutoHideZeroRowsRangeName },
			{ RowsOrColumnsOrientation.Columns, AutoHideZeroColumnsRangeName },
		};

	private readonly IGetActiveWorkbook _getActiveWorkbook;
	private readonly IMainThreadAssert _mainThreadAssert;
	private readonly IAddNamedReferenceToRange _addNamedRange;
	private readonly IHideZeroRanges _hideZeroRanges;
	private readonly ISpecializeComException _specializeComException;
	private readonly IFindName _findNamedRange;
	private readonly IGetRangeDigest _getRangeDigest;
	private readonly ISwitchToMacroContext _switchToMacroContext;

	/// <summary>
	/// Holds the digest of the last successfully hidden area per sheet and orientation; a key that
	/// is absent reads as null.
	/// </summary>
	private readonly IDictionary<(string worksheetName, RowsOrColumnsOrientation Orientation), int?> _lastRangeDigest =
		new
			Dictionary<(string worksheetName, RowsOrColumnsOrientation Orientation), int?>();

	public AutoHideZeroRangesProcessor(
		IGetActiveWorkbook getActiveWorkbook,
		IAddNamedReferenceToRange addNamedRange,
		IGetRangeUnion getRangeUnion,
		IHideZeroRanges hideZeroRanges,
		ISpecializeComException specializeComException,
		IFindName findNamedRangeOnWorksheet,
		IGetRangeDigest getRangeDigest,
		ISafeExcelCalculatedObservable safeExcelCalculatedObservable, // unused
		ISwitchToMacroContext switchToMacroContext,
		IMainThreadAssert mainThreadAssert,
		IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled, // unused
		IErrorTelemetry errorTelemetry) // unused
	{
		_getActiveWorkbook = getActiveWorkbook;
		_mainThreadAssert = mainThreadAssert;
		_addNamedRange = addNamedRange;
		_hideZeroRanges = hideZeroRanges;
		_specializeComException = specializeComException;
		_findNamedRange = findNamedRangeOnWorksheet;
		_getRangeDigest = getRangeDigest;
		_switchToMacroContext = switchToMacroContext;
	}

	/// <summary>
	/// When the sheet already has a name for this orientation, that name is repointed, so marking
	/// twice moves the mark instead of adding a second name.
	/// </summary>
	public void MarkAsAutoHideUnhide(Range range, RowsOrColumnsOrientation orientation)
	{
		_mainThreadAssert.EnsureThreadIsMain();
		var autoHideRangeName = _autoHideRangeNames[orientation];
		var existingName = _findNamedRange.FindSingleWorksheetScoped(range.Worksheet, autoHideRangeName);
		if (existingName == null)
		{
			_addNamedRange.AddToOwnWorksheet(range, autoHideRangeName);
		}
		else
		{
			existingName.RefersTo = range;
		}
	}

	public void ForgetAutoHideRangesOnWorksheet(Worksheet worksheet)
	{
		_mainThreadAssert.EnsureThreadIsMain();
		_findNamedRange
			.FindAllWorksheetScoped(worksheet, AutoHideZeroRowsRangeName, AutoHideZeroColumnsRangeName)
			.ForEachDelayException(name => name.Delete());
		var worksheetName = worksheet.Name;
		// The matching keys are copied with ToArray before removal, because removing entries while
		// enumerating the dictionary itself would throw.
		_lastRangeDigest
			.Where(pair => pair.Key.worksheetName.Equals(worksheetName, StringComparison.OrdinalIgnoreCase))
			.ToArray()
			.ForEach(pair => _lastRangeDigest.Remove(pair.Key));
	}

	public async Task ProcessAutoHideRangesAsync(
		Workbook workbook,
		HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing,
		CancellationToken? cancellationToken = default)
	{
		// The switch to macro context comes before any workbook access.
		await _switchToMacroContext.YieldAsync();
		cancellationToken?.ThrowIfCancellationRequested();
		var namedAutoHideRanges = _findNamedRange
			.FindAll(workbook, AutoHideZeroRowsRangeName, AutoHideZeroColumnsRangeName)
			.Select(
				name =>
				{
					// Names whose reference cannot be resolved are deleted and dropped. Any other
					// COM error escapes the method before any area is processed, and ToArray
					// forces all such deletions to happen up front.
					try
					{
						return ((string Name, Range Range)?)(name.Name, name.RefersToRange);
					}
					catch (COMException ex) when (_specializeComException.Specialize(ex) is NameNotFoundComException)
					{
						name.Delete();
						return ((string Name, Range Range)?)null;
					}
				})
			.Where(pair => pair.HasValue)
			.ToArray();
		var exceptions = new List<Exception>();
		foreach (var pair in namedAutoHideRanges)
		{
			try
			{
				// This yield and cancellation check run for each area. A cancellation is caught
				// below like any other failure, so later areas also throw and all the failures
				// reach the AggregateException.
				await _switchToMacroContext.YieldAsync();
				cancellationToken?.ThrowIfCancellationRequested();
				var range = pair.Value.Range;
				var name = pair.Value.Name;
				var worksheetName = range.Worksheet.Name;
				// The suffix match is used because the name read here may carry a sheet prefix,
				// such as "Sheet1!TalbeviaAutoHideZeroRows".
				var orientation = _autoHideRangeNames.First(rangeName => name.EndsWith(rangeName.Value, StringComparison.InvariantCulture)).Key;
				var rangeDigest = _getRangeDigest.GetRangeDigest(range);
				// On the first run for a sheet and orientation, the cache is empty and the area
				// counts as changed. On a later run with an equal digest, Forbid mode skips the
				// area, while other modes hide its zeros again.
				var isChanged = rangeDigest != _lastRangeDigest.GetValueOrDefault((worksheetName, orientation));
				if (!isChanged && unchangedRangesRepeatedProcessing == HideZeroRangesSameRangeRepeatedProcessingMode.Forbid)
				{
					continue;
				}

				await _hideZeroRanges.ProcessAsync(range, orientation, cancellationToken);
				// The digest is stored only once hiding has succeeded, so an area whose hiding fails
				// or is cancelled is processed again on the next Forbid-mode run.
				_lastRangeDigest[(worksheetName, orientation)] = rangeDigest;
			}
			catch (Exception ex)
			{
				exceptions.Add(ex);
			}
		}

		// Callers get a single AggregateException holding every per-area failure, and only after
		// all areas have been attempted.
		if (exceptions.Any())
		{
			throw new AggregateException(exceptions);
		}
	}

	public async Task ProcessAutoHideRangesInActiveWorkbookAsync(
		HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing,
		CancellationToken? cancellationToken = default)
	{
		await _switchToMacroContext.YieldAsync();
		cancellationToken?.ThrowIfCancellationRequested();
		var activeWorkbook = _getActiveWorkbook.FindActiveWorkbook();
		// A missing active workbook is not an error; the call simply does nothing.
		if (activeWorkbook == null)
		{
			return;
		}

		await ProcessAutoHideRangesAsync(activeWorkbook, unchangedRangesRepeatedProcessing, cancellationToken);
	}
}
}
