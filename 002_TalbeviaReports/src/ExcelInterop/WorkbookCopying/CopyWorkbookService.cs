/*
 * Copies an Excel workbook to a new file and can replace its formulas with their current values.
 * CopyToNewWorkbookAsync asks for a target path through Excel's Save As dialog and confirms any
 * overwrite. CopyToWorkbookAndActivateAsync then refuses to run while a calculation is in progress
 * and runs CopyWorkbookAsync inside a long-operation scope that receives the resulting workbook.
 * The copy runs under synchronous-function and manual-calculation scopes: it either saves and
 * reopens a full temporary copy or copies only the selected sheets, then strips formulas, deletes
 * unwanted tabs and saves in the format implied by the target extension.
 * Common.LoadConnectionsAutomatically is switched off during the copy and is set back to true in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.ExcelFunctions;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Options;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using ListObject = Microsoft.Office.Interop.Excel.ListObject;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
	public class CopyWorkbookService : ICopyWorkbook
	{
		public CopyWorkbookService
		(
			ISpecializeComException specializeComException,
			IMessageBoxService messageBoxService,
			IShowConfirmationDialog showConfirmationDialog,
			IOpenWorkbook openWorkbook,
			ISwitchToMacroContext switchToMacroContext,
			IIsCalculationInProgressObservable isCalculationInProgressObservable,
			IGetExcelApplication getExcelApplication,
			IGetActiveWorkbook getActiveWorkbook,
			IAreDynamicArraysSupported areDynamicArraysSupported,
			IGetWorkbookOptions getWorkbookOptions,
			Func<ISynchronousFunctionCalculationScope> synchronousFunctionCalculationScopeFactory,
			Func<IManualExcelCalculationScope> manualExcelCalculationScopeFactory,
			Func<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
			Func<Worksheet, IUnprotectWorksheetScope> unprotectWorksheetScopeFactory,
			Func<IDisableAndRestoreAutoFilterScope> disableAndRestoreAutoFilterScopeFactory
		)
		{
			_specializeComException = specializeComException;
			_messageBoxService = messageBoxService;
			_showConfirmationDialog = showConfirmationDialog;
			_openWorkbook = openWorkbook;
			_switchToMacroContext = switchToMacroContext;
			_isCalculationInProgressObservable = isCalculationInProgressObservable;
			_getExcelApplication = getExcelApplication;
			_getActiveWorkbook = getActiveWorkbook;
			_areDynamicArraysSupported = areDynamicArraysSupported;
			_getWorkbookOptions = getWorkbookOptions;
			_synchronousFunctionCalculationScopeFactory = synchronousFunctionCalculationScopeFactory;
			_manualExcelCalculationScopeFactory = manualExcelCalculationScopeFactory;
			_indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
			_unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
			_disableAndRestoreAutoFilterScopeFactory = disableAndRestoreAutoFilterScopeFactory;
		}

		/// <summary>
		/// Example: a source at "C:\r\Sales.xlsx" gives the suggested name "C:\r\Sales " plus
		/// Resources.NoFormulasFileSuffix plus ".xlsx", and the file filter offers only ".xlsx".
		/// </summary>
		public async Task CopyToNewWorkbookAsync(Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode)
		{
			string extension = Path.GetExtension(sourceWorkbook.FullName);

			// A FullName without an extension leaves no file format to copy to, so the copy is
			// refused with an exception that shows no stack trace details.
			if (string.IsNullOrEmpty(extension))
				throw new TalbeviaException(Resources.MustSaveFileBeforeSaveCopyWithoutFormulas) {Title = Resources.SaveCopyWithoutFormulasDialogTitle, ShouldOfferStackTraceDetails = false };

			string baseDirectory = string.Empty;

			// For a path that is not rooted, baseDirectory stays empty, so Path.Combine returns
			// only the file name and the suggested name carries no folder.
			if (Path.IsPathRooted(sourceWorkbook.FullName))
				baseDirectory = Path.GetDirectoryName(sourceWorkbook.FullName);

			await _switchToMacroContext.YieldAsync();
			
			string suggestedFileName = Path.Combine(baseDirectory, Path.GetFileNameWithoutExtension(sourceWorkbook.FullName) + " " + Resources.NoFormulasFileSuffix + extension);

			// GetSaveAsFilename returns False rather than a string when the dialog is cancelled,
			// so the type pattern fails and nothing is copied. An empty path is also treated as a
			// cancel.
			if
			(
				!(
					_getExcelApplication.Application.GetSaveAsFilename(
						InitialFilename: suggestedFileName,
						FileFilter: Resources.ExcelFile + " (*" + extension + ")," + extension,
						Title: Resources.SaveCopyWithoutFormulasDialogTitle
					) is string targetFilePath
				)
				|| string.IsNullOrEmpty(targetFilePath)
			)
				return;

			await _switchToMacroContext.YieldAsync();
			
			// The user confirms the overwrite here because the call below passes overwriteIfExist
			// as true and will replace the file without asking.
			if (File.Exists(targetFilePath))
			{
				if
				(
					_showConfirmationDialog.ShowConfirmationOkCancel(
						title: Resources.ConfirmSaveAs,
						message: string.Format(Resources.FileAlreadyExists, Path.GetFileName(targetFilePath))
					)
					!= DialogResult.OK
				)
					return;
			}

			await CopyToWorkbookAndActivateAsync(sourceWorkbook, formulasMode, targetFilePath);
		}

		public async Task CopyToWorkbookAndActivateAsync(Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode, string targetFilePath)
		{
			// While a calculation is in progress, the user gets a warning and no copy is made.
			if (_isCalculationInProgressObservable.CurrentIsCalculationInProgress)
			{
				_messageBoxService.ShowOrScheduleWarning(Resources.ProductName, Resources.CalculationsInProgress);
				return;
			}

			// This scope is disposed only after the copy finishes, and by then WorkbookToActivate
			// holds the copied workbook, or null.
			await using var indicateLongExcelOperationScope = _indicateLongExcelOperationScopeFactory();
			
			// A null tabsToInclude copies every tab, and a null password leaves the copy without a
			// password.
			indicateLongExcelOperationScope.WorkbookToActivate = await CopyWorkbookAsync(sourceWorkbook,
				targetFilePath: targetFilePath,
				overwriteIfExist: true,
				formulasMode: formulasMode,
				tabsToInclude: null,
				password: null
			);
		}

		/// <summary>
		/// Returns null without touching anything when the target exists and overwriteIfExist is
		/// false. Any failure after that point is rethrown as a CopyWorkbookException that carries
		/// the source workbook's name, which is read before the copy starts.
		/// </summary>
		public async Task<Workbook?> CopyWorkbookAsync(Workbook sourceWorkbook, string targetFilePath, bool overwriteIfExist, CopyWorkbookFormulasMode formulasMode, IEnumerable<string>? tabsToInclude, string? password)
		{
			if (File.Exists(targetFilePath) && !overwriteIfExist)
				return null;

			string sourceWorkbookName = sourceWorkbook.Name;

			Workbook? destinationWorkbook = null;

			using var _ = _synchronousFunctionCalculationScopeFactory();
			// Both scopes are disposed in reverse order after the finally block: the calculation
			// scope first, then the synchronous-function scope.
			await using var excelCalculationScope = _manualExcelCalculationScopeFactory();
			
			try
			{
				destinationWorkbook = await CopyWorkbookAsyncImpl(sourceWorkbook, targetFilePath, formulasMode, tabsToInclude, password, destinationWorkbook);
			}
			catch (Exception e)
			{
				throw new CopyWorkbookException(sourceWorkbookName, e);
			}
			finally
			{
				// Restores the flag that the implementation sets to false, whether the copy
				// succeeded or failed.
				Common.LoadConnectionsAutomatically = true;
			}

			return destinationWorkbook;
		}

		private async Task<Workbook?> CopyWorkbookAsyncImpl(
			Workbook sourceWorkbook,
			string targetFilePath,
			CopyWorkbookFormulasMode formulasMode,
			IEnumerable<string>? tabsToInclude,
			string? password,
			Workbook? destinationWorkbook
		)
		{
			Common.LoadConnectionsAutomatically = false;

			List<string>? tabsToRemoveAfterProcessing = null;

			string?	fileToDeletePath = null;

			// A full copy is used when all tabs are wanted or when any selected tab holds a
			// ListObject. In the full-copy case, unwanted tabs are deleted after processing.
			// Otherwise only the selected sheets are copied.
			if (tabsToInclude == null || TabsContainListObjects(sourceWorkbook, tabsToInclude))
			{
				string sourceExtension = Path.GetExtension(sourceWorkbook.FullName);
				string targetExtension = Path.GetExtension(targetFilePath);
				// The temporary file keeps the source extension so SaveCopyAs writes it in the
				// source format. Example: target "D:\out\Report.xlsx" from an .xlsb source gives
				// "<temp>\Report.xlsb".
				string tempPath        = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(targetFilePath) + sourceExtension);

				fileToDeletePath = tempPath;
				
				sourceWorkbook.SaveCopyAs(tempPath);
				destinationWorkbook = _openWorkbook.Open(tempPath);

				if (tabsToInclude != null)
				{
					tabsToRemoveAfterProcessing = new List<string>();
					// Only visible worksheets and chart sheets missing from tabsToInclude are
					// marked for deletion. Hidden sheets are kept.
					foreach (var worksheet in sourceWorkbook.Sheets)
					{
						if (worksheet is Worksheet ws)
						{
							if (ws.Visible == XlSheetVisibility.xlSheetVisible && !tabsToInclude.Contains(ws.Name))
								tabsToRemoveAfterProcessing.Add(ws.Name);
						}
						else if (worksheet is Chart ch)
						{
							if (ch.Visible == XlSheetVisibility.xlSheetVisible && !tabsToInclude.Contains(ch.Name))
								tabsToRemoveAfterProcessing.Add(ch.Name);
						}
					}
				}
			}
			else
			{
				await _switchToMacroContext.YieldAsync();
				// Indexing Sheets with an array of names selects all of them at once. Copy with no
				// Before or After argument puts them in a new workbook, which Excel makes the
				// active one.
				dynamic sheetsInNewWorkbook = sourceWorkbook.Sheets[tabsToInclude.ToArray()];
				sheetsInNewWorkbook.Copy();
				destinationWorkbook = _getActiveWorkbook.GetActiveWorkbook();
			}

			// Every mode other than KeepFormulas strips formulas. RemoveTalbeviaFormulas limits
			// this to Talbevia functions, and the faster whole-range algorithm is chosen from the
			// source workbook's options.
			if (formulasMode != CopyWorkbookFormulasMode.KeepFormulas)
				await RemoveFormulasAsync(destinationWorkbook, shouldRemoveTalbeviaFormulasOnly: formulasMode == CopyWorkbookFormulasMode.RemoveTalbeviaFormulas, shouldUseFasterAlgorithmForRemovingAllFormulas: _getWorkbookOptions.GetWorkbookOptions(sourceWorkbook.Name).ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm, tabsToProcess: tabsToInclude);
			else
			{
				// With formulas kept, connections and options are preset from the source so the
				// copy's formulas have them.
				Common.PresetConnectionsAndOptionsFromLoadedWorkbook(destinationWorkbook, sourceWorkbook);
			}

			if (tabsToRemoveAfterProcessing?.Count > 0)
			{
				// Tabs are deleted only after formula removal. RunSilent stops Excel from asking
				// to confirm the deletion.
				RunSilent(()=>((dynamic)destinationWorkbook.Sheets[tabsToRemoveAfterProcessing.ToArray()]).Delete());
			}

			await _switchToMacroContext.YieldAsync();

			Common.ExcelApplication.Calculation = XlCalculation.xlCalculationAutomatic;

			if (!string.IsNullOrWhiteSpace(password))
				destinationWorkbook.Password = password;

			((dynamic) destinationWorkbook.Worksheets[1]).Activate();

			try
			{
				// RunSilent suppresses Excel's overwrite prompt. An unsupported extension makes
				// GetXlfileFormat throw a plain Exception, which is not caught here and is wrapped
				// by CopyWorkbookAsync.
				RunSilent(()=>destinationWorkbook.SaveAs(Filename: targetFilePath, FileFormat: GetXlfileFormat(Path.GetExtension(targetFilePath))));
			}
			catch (COMException comException)
			{
				// COM failures from SaveAs are reported with the target path and the HResult.
				throw new TalbeviaException(Resources.ErrorSavingFile.Format(targetFilePath, comException.HResult), comException);
			}
			
			// Only the full-copy branch sets this path, so the temporary file is removed only
			// after the copy has been saved under its real name.
			if (fileToDeletePath != null)
				SafeDeleteFile(fileToDeletePath);
				
			return destinationWorkbook;
		}

		private async Task RemoveFormulasAsync(Workbook workbook, bool shouldRemoveTalbeviaFormulasOnly, bool shouldUseFasterAlgorithmForRemovingAllFormulas, IEnumerable<string>? tabsToProcess)
		{
			foreach (var worksheet in workbook.Worksheets)
			{
				// A null tabsToProcess means every worksheet is processed.
				if (!(tabsToProcess == null || tabsToProcess.Contains(((Worksheet) worksheet).Name)))
					continue;

				// Both scopes are created per worksheet and disposed at the end of each iteration,
				// including when the loop continues early.
				await using var disableAndRestoreAutoFilterScope = _disableAndRestoreAutoFilterScopeFactory();
				await using var unprotectWorksheetScope = _unprotectWorksheetScopeFactory((Worksheet) worksheet);

				// The cell-by-cell path is used when only Talbevia formulas must go or the fast
				// algorithm is off. The other path writes the whole used range's values over
				// itself in one step.
				if (shouldRemoveTalbeviaFormulasOnly || !shouldUseFasterAlgorithmForRemovingAllFormulas)
				{
					Range? cellsWithFormulas = null;
					try
					{
						// SpecialCells throws a COMException when the sheet has no formula cells,
						// so such a sheet is skipped.
						cellsWithFormulas = ((Worksheet) worksheet).UsedRange.SpecialCells(XlCellType.xlCellTypeFormulas);
					}
					catch (COMException)
					{
						continue;
					}

					foreach (Range c in cellsWithFormulas)
					{
						// Every formula cell is processed, except in Talbevia-only mode, where
						// cells whose formula has no Talbevia function are left alone.
						if (!(shouldRemoveTalbeviaFormulasOnly && !FormulaHelper.ContainsTalbeviaFunction(c.Formula)))
						{
							// For a spilling dynamic array, writing the whole spill range's values
							// back onto itself replaces the single formula with constants.
							if (_areDynamicArraysSupported.AreDynamicArraysSupported && ((dynamic) c).HasSpill)
							{
								disableAndRestoreAutoFilterScope.ActivateIfNeeded(((Worksheet) worksheet));

								Range spillingToRange = ((Worksheet) worksheet).Range[((dynamic) c).SpillingToRange.Address];
								spillingToRange.Value2 = spillingToRange.Value2;
							}
							else if (c.HasArray)
								c.CurrentArray.Value2 = c.CurrentArray.Value2;
							else
							{
								// text value AND no explicit number format - keep it as text.
								if (c.Value2 is string && c.NumberFormat == "General")
									c.NumberFormat = "@"; // NOTE: Range.NumberFormatLocal Is NOT the solution to this problem, it removes quotes from overall text.  " 0.00 " -> 0.00

								// Fix for: NUMBER-AS-TEXT  ( If this is removed, numerical values end up right-aligned as text )
								c.Value2 = c.Value2;
							}
						}
					}
				}
				else
				{
					((Worksheet) worksheet).UsedRange.Value2 = ((Worksheet) worksheet).UsedRange.Value2;
				}
			}

			// After formula removal, the connections worksheet is made visible, deleted without
			// alerts, and the connections and options are reloaded from the workbook. A workbook
			// without that sheet returns here unchanged.
			var connectionsWorksheet = Common.GetConnectionsWorksheet(workbook, false);

			if (connectionsWorksheet == null)
				return;
			
			connectionsWorksheet.Visible = XlSheetVisibility.xlSheetVisible;

			RunSilent(()=>connectionsWorksheet.Delete());

			Common.LoadConnectionsAndOptionsFromWorkbook(workbook);
		}

		/// <summary>
		/// Maps a target extension to a SaveAs format, for example ".xlsb" to xlExcel12. Matching
		/// is exact and case-sensitive, so ".XLSX" reaches the default case and throws.
		/// </summary>
		private static XlFileFormat GetXlfileFormat(string extension)
		{
			switch (extension)
			{
				case ".xls":
				{
					return XlFileFormat.xlWorkbookNormal;
				}
				case ".xlsx":
				{
					return XlFileFormat.xlOpenXMLWorkbook;
				}
				case ".xlsb":
				{
					return XlFileFormat.xlExcel12;

				}
				case ".xlsm":
				{
					return XlFileFormat.xlOpenXMLWorkbookMacroEnabled;
				}
				
				default:
				{
					throw new Exception("Unsupported Excel File Format: " + extension);
				}
			}
		}

		/// <summary>
		/// Any deletion error is swallowed, so a temporary file that cannot be deleted stays on
		/// disk and the copy still succeeds.
		/// </summary>
		private static void SafeDeleteFile(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch
			{
				// ignore
			}
		}

		/// <summary>
		/// Returns true at the first selected worksheet that has at least one ListObject. Chart
		/// sheets are not in Worksheets and are never checked.
		/// </summary>
		private static bool TabsContainListObjects(Workbook workbook, IEnumerable<string> tabsToInclude)
		{
			foreach (Worksheet sheet in workbook.Worksheets)
			{
				if (tabsToInclude.Contains(sheet.Name) && sheet.ListObjects.Count > 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Turns off Excel's DisplayAlerts for the action and restores the previous value in
		/// finally, even when the action throws.
		/// </summary>
		private static void RunSilent(Action action)
		{
			var Old_DisplayAlerts = Common.ExcelApplication.DisplayAlerts;

			Common.ExcelApplication.DisplayAlerts = false;

			try
			{
				action();
			}
			finally
			{
				Common.ExcelApplication.DisplayAlerts = Old_DisplayAlerts;
			}
		}
		private readonly ISpecializeComException                                       _specializeComException;
		private readonly IMessageBoxService                                            _messageBoxService;
		private readonly IShowConfirmationDialog                                       _showConfirmationDialog;
		private readonly IOpenWorkbook                                                 _openWorkbook;
		private readonly ISwitchToMacroContext                                         _switchToMacroContext;
		private readonly IIsCalculationInProgressObservable                            _isCalculationInProgressObservable;
		private readonly IGetExcelApplication                                          _getExcelApplication;
		private readonly IGetActiveWorkbook                                            _getActiveWorkbook;
		private readonly IAreDynamicArraysSupported                                    _areDynamicArraysSupported;
		private readonly IGetWorkbookOptions                                           _getWorkbookOptions;
		/// <summary>
		/// Each factory call creates a fresh scope, so every copy or worksheet gets its own scope
		/// to dispose.
		/// </summary>
		private readonly Func<ISynchronousFunctionCalculationScope>                    _synchronousFunctionCalculationScopeFactory;
		private readonly Func<IManualExcelCalculationScope>                            _manualExcelCalculationScopeFactory;
		private readonly Func<IIndicateLongExcelOperationScope>                        _indicateLongExcelOperationScopeFactory;
		private readonly Func<Worksheet, IUnprotectWorksheetScope>                     _unprotectWorksheetScopeFactory;
		private readonly Func<IDisableAndRestoreAutoFilterScope>                       _disableAndRestoreAutoFilterScopeFactory;
	}
}
