/*
 * Hides the rows or columns of a range whose cells hold only zeros or blanks but are not all
 * blank. Inside a long-operation indicator and a worksheet-unprotect scope, the range is narrowed
 * to its formula and constant cells, then sliced by orientation. Each slice is checked, and the
 * code notes whether any slice's hidden state differs from what it should be. When nothing differs
 * it returns without changes. Otherwise, under manual calculation, it unhides everything, hides
 * the qualifying slices, applies the workbook's blank-ranges mode, and signals the calculation
 * interceptor. Once manual calculation ends, it waits for calculation to finish.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
	public class HideZeroRangesService : IHideZeroRanges
	{
		private readonly IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank _doesRangeOnlyContainZeroValues;
		private readonly IDoesRangeOnlyContainBlankValues _doesRangeOnlyContainBlankValues;
		private readonly IGetFormulasAndConstants _getFormulasAndConstants;
		private readonly ISliceByRowOrColumn _sliceByRowOrColumn;
		private readonly IProcessBlanks _processBlanksService;
		private readonly IGetWorkbookOptions _getWorkbookOptions;
		private readonly IUnhideAllRowsOrColumns _unhideAllRowsOrColumns;
		private readonly IDistributionReportCalculationEventInterceptor _calculationInterceptor;
		private readonly IExcelScopeFactory<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
		private readonly IExcelScopeFactory<IManualExcelCalculationScope> _manualExcelFunctionCalculationScopeFactory;
		private readonly IExcelScopeFactory<IUnprotectWorksheetScope, Excel.Worksheet> _unprotectWorksheetScopeFactory;

		public HideZeroRangesService(
			IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank doesRangeOnlyContainZeroValues,
			IDoesRangeOnlyContainBlankValues doesRangeOnlyContainBlankValues,
			IGetFormulasAndConstants getFormulasAndConstants,
			ISliceByRowOrColumn sliceByRowOrColumn,
			IProcessBlanks processBlanksService,
			IGetWorkbookOptions getWorkbookOptions,
			IUnhideAllRowsOrColumns unhideAllRowsOrColumns,
			IDistributionReportCalculationEventInterceptor calculationInterceptor,
			IExcelScopeFactory<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
			IExcelScopeFactory<IManualExcelCalculationScope> manualExcelFunctionCalculationScopeFactory,
			IExcelScopeFactory<IUnprotectWorksheetScope, Excel.Worksheet> unprotectWorksheetScopeFactory)
		{
			_doesRangeOnlyContainZeroValues = doesRangeOnlyContainZeroValues;
			_doesRangeOnlyContainBlankValues = doesRangeOnlyContainBlankValues;
			_getFormulasAndConstants = getFormulasAndConstants;
			_sliceByRowOrColumn = sliceByRowOrColumn;
			_processBlanksService = processBlanksService;
			_getWorkbookOptions = getWorkbookOptions;
			_unhideAllRowsOrColumns = unhideAllRowsOrColumns;
			_calculationInterceptor = calculationInterceptor;
			_indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
			_manualExcelFunctionCalculationScopeFactory = manualExcelFunctionCalculationScopeFactory;
			_unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
		}

		public async Task ProcessAsync(
			Excel.Range range,
			RowsOrColumnsOrientation orientation,
			CancellationToken? token = default)
		{
			// The workbook name is captured once so that both calculation interceptor calls below
			// use the same name.
			var workbookName = ((Excel.Workbook)range.Worksheet.Parent).Name;

			await using (await _indicateLongExcelOperationScopeFactory.CreateAsync())
			await using (await _unprotectWorksheetScopeFactory.CreateAsync(range.Worksheet))
			{
				// A null result ends the method with no rows or columns changed; the await using
				// scopes are still disposed.
				var rangeWithFormulasAndConstants = _getFormulasAndConstants.Find(range);

				if (rangeWithFormulasAndConstants == null)
				{
					// Just for safety
					return;
				}

				var isAnyActionRequired = false;
				// Select is lazy, so the flag set inside it is only complete after ToArray runs,
				// which happens before the check below.
				var slicedRangesWhichCanBeHidden = _sliceByRowOrColumn
					.Slice(rangeWithFormulasAndConstants, orientation)
					.Select(rowOrColumn =>
					{
						// A slice qualifies only if it is not all blank and holds only zeros or
						// blanks. For example, 0 and an empty cell qualify; all-empty cells do
						// not; 0 and 5 do not.
						var doesOnlyContainZeroOrBlankValues =
							!_doesRangeOnlyContainBlankValues.DoesSatisfy(rowOrColumn)
							&& _doesRangeOnlyContainZeroValues.DoesSatisfy(rowOrColumn);

						// EntireRow or EntireColumn is used so that hiding covers the whole
						// worksheet row or column, not just the sliced cells.
						var resultToReturn = orientation == RowsOrColumnsOrientation.Rows
							? rowOrColumn.EntireRow
							: rowOrColumn.EntireColumn;

						// Action is needed when a hidden line should be visible or a visible line
						// should be hidden. For example, a hidden row holding 5 gives true, and a
						// visible row of zeros gives true. The | keeps the flag true once it is
						// set.
						isAnyActionRequired = isAnyActionRequired
							| (resultToReturn.Hidden
								? doesOnlyContainZeroOrBlankValues == false
								: doesOnlyContainZeroOrBlankValues);

						return doesOnlyContainZeroOrBlankValues ? resultToReturn : null;
					})
					.Where(info => info != null)
					.ToArray();

				// Everything already matches, so hidden state and recalculation are left alone.
				if (isAnyActionRequired == false)
				{
					return;
				}

				await using (await _manualExcelFunctionCalculationScopeFactory.CreateAsync())
				{
					// Unhiding first makes lines that were hidden but now hold non-zero values
					// visible again. Only the qualifying slices are then hidden.
					_unhideAllRowsOrColumns.Unhide(range, orientation);

					foreach (var slicedRange in slicedRangesWhichCanBeHidden)
					{
						slicedRange.Hidden = true;
					}

					var optionsForCurrentWorkbook = _getWorkbookOptions.GetWorkbookOptions(range);
					// The blank-ranges mode comes from the options of the range's own workbook and
					// is applied after hiding.
					_processBlanksService.Process(range, optionsForCurrentWorkbook.BlankRangesProcessingMode, orientation);

					// The signal is sent while calculation is still manual. If no token is given,
					// CancellationToken.None is used.
					await _calculationInterceptor.SignalToWaitForCalculationFinishedAsync(
						workbookName,
						shouldRecalculateAttachmentFormulas: false,
						emailSendingOptions: null,
						emailTo: null,
						cancellationToken: token ?? CancellationToken.None);
				}

				// This runs after the manual-calculation scope has been disposed, so it waits for
				// the calculation that follows.
				await _calculationInterceptor.EnsureCalculationFinishedAsync(
					workbookName,
					token ?? CancellationToken.None);
			}
		}
	}
}
