/*
 * Builds a drilldown report for one selected cell: it follows the cell's formula precedents
 * through Excel's trace-arrow navigation, recalculates each distinct precedent formula while a
 * data collector records, and writes the collected records to a new worksheet. OnDrilldownClick
 * drives the flow: GetDrilldownDataForCell gathers the data, ShowDrilldownResultsAsync lays it
 * out, and message boxes report protected sheets, disconnected connections or an empty result. The
 * collector is started before any recalculation and stopped before its CollectedData is read.
 * Following precedents moves Excel's selection, so the previously active cell is restored
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;

namespace Talbevia.Reports.Drilldown;

public class DrilldownBusiness : IDrilldownBusiness
{
  private readonly IDrilldownDataCollector _dataCollector;
  /// <summary>
  /// Each call yields a fresh scope; every block of heavy Excel work below is wrapped in one and
  /// disposed with await using.
  /// </summary>
  private readonly Func<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
  private readonly Func<IManualExcelCalculationScope> _manualExcelFunctionCalculationScopeFactory;
  private readonly IGetExcelActiveCell _getActiveCell;
  private readonly IGetExcelApplication _excelApplication;
  private readonly IGetIntersectionWithWorksheetUsedRange _intersectionWithWorksheetUsedRangeService;
  private readonly IGetExcelSelection _excelSelection;
  private readonly IGetLoadedConnections _getLoadedConnections;
  private readonly IAddWorksheetToActiveWorkbook _addWorksheetService;
  private readonly IDrilldownFormatterFactory _formatterFactory;
  private readonly IMessageBoxService _messageBoxService;

  public DrilldownBusiness(IDrilldownDataCollector dataCollector,
    Func<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
    Func<IManualExcelCalculationScope> manualExcelFunctionCalculationScopeFactory,
    IGetExcelActiveCell getActiveCell, IGetExcelApplication excelApplication, IGetExcelSelection excelSelection,
    IGetIntersectionWithWorksheetUsedRange intersectionWithWorksheetUsedRangeService,
    IGetLoadedConnections activeWorkbookLoadedConnections, IAddWorksheetToActiveWorkbook addWorksheetService, 
    IDrilldownFormatterFactory formatterFactory, IMessageBoxService messageBoxService)
  {
    _dataCollector = dataCollector;
    _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
    _manualExcelFunctionCalculationScopeFactory = manualExcelFunctionCalculationScopeFactory;
    _getActiveCell = getActiveCell;
    _excelApplication = excelApplication;
    _intersectionWithWorksheetUsedRangeService = intersectionWithWorksheetUsedRangeService;
    _excelSelection = excelSelection;
    _getLoadedConnections = activeWorkbookLoadedConnections;
    _addWorksheetService = addWorksheetService;
    _formatterFactory = formatterFactory;
    _messageBoxService = messageBoxService;
  }

  public async Task OnDrilldownClick()
  {
    // A selection of more than one cell makes GetDrilldownDataForCell throw, so none of the
    // messages below are shown.
    var (collectedData, protectedCellEncountered) = await GetDrilldownDataForCell(_excelSelection.Selection);
    if (protectedCellEncountered)
    {
      _messageBoxService.ShowOrScheduleWarning(Resources.ProtectedSheetWarningTitle, Resources.ProtectedSheetWarning);
    }

    // Names of loaded connections whose status is anything other than Connected, later joined with
    // ", " into the warning texts.
    var unavailableConnections =
      _getLoadedConnections.GetLoadedConnections().Where(c => c.Status != ConnectionStatus.Connected).Select(c => c.Name).ToArray();
    if (collectedData is not null && collectedData.Any())
    {
      await ShowDrilldownResultsAsync(collectedData);
      if (unavailableConnections.Length != 0)
        _messageBoxService.ShowOrScheduleWarning(Resources.DrilldownConnectionNotOpenWarningTitle,
          Resources.DrilldownConnectionNotOpenWarning.Format(unavailableConnections.JoinBy(", ")));
    }
    else if (unavailableConnections.Length != 0)
    {
      _messageBoxService.ShowOrScheduleWarning(Resources.DrilldownNoDataTitle,
        Resources.DrilldownNoDataConnectionUnavailable.Format("MYOB Advanced", unavailableConnections.JoinBy(", ")));
    }
    else
    {
      _messageBoxService.ShowOrScheduleInfo(Resources.DrilldownNoDataTitle,
        Resources.DrilldownNoData.Format("MYOB Advanced"));
    }
  }

  public async Task<(IEnumerable<DrilldownData> Data, bool IsProtected)> GetDrilldownDataForCell(Range cell)
  {
    // Cells.Count counts every cell, so a multi-cell selection is rejected before the collector is
    // started.
    if (cell.Cells.Count != 1)
    {
      throw new ApplicationException(Resources.DrilldownSelectSingleCell);
    }
      
    //get data
    _dataCollector.StartCollecting();
    var protectedCellEncountered = false;
    var precedents = new Dictionary<string, Range>();
    await using (_indicateLongExcelOperationScopeFactory())
    {
      Exception excelOperationException = null;
      try
      {
        var previouslyActiveCell = _getActiveCell.ActiveCell;
        GetPrecedents(cell, precedents, ref protectedCellEncountered);
        // GetPrecedents changes the selection while navigating arrows; Goto returns the user to
        // the cell that was active before.
        _excelApplication.Application.Goto(previouslyActiveCell);
      }
      catch (Exception e)
      {
        excelOperationException = e;
      }

      if (excelOperationException != null)
      {
        // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, and the
        // long-operation scope is still disposed as the exception leaves the block.
        ExceptionDispatchInfo.Capture(excelOperationException).Throw();
      }
    }

    // With no formula precedents, nothing is recalculated; collection is stopped and whatever the
    // collector already holds is returned.
    if (precedents.Count == 0)
    {
      //to handle the case of direct references to an Acumatica cell e.g. =A1. 
      //since drilldown only follows formula precedents, it would skip direct references 
        _dataCollector.StopCollecting();
        return (_dataCollector.CollectedData, protectedCellEncountered);
    }
        
    // Declared with await using var, so manual calculation stays in effect until the method
    // returns, outliving the inner long-operation scope.
    await using var manualCalculationScope = _manualExcelFunctionCalculationScopeFactory();
    await using (_indicateLongExcelOperationScopeFactory())
    {
      // Formula texts already calculated; a later cell with identical formula text, such as a
      // second =SUM($B$1:$B$3), is not calculated again.
      var formulas = new HashSet<string>();
      foreach (var range in precedents.Values)
      {
        // Precedent ranges are clipped to the sheet's used range; null means no overlap and the
        // range is skipped.
        var intersectionWithUsedRange = _intersectionWithWorksheetUsedRangeService.Get(range);
        if (intersectionWithUsedRange != null)
        {
          foreach (Range curRange in intersectionWithUsedRange)
          {
            if (curRange.HasFormula && !formulas.Contains(curRange.Formula))
            {
              // An address without $ markers but with workbook and sheet, such as
              // [Book1]Sheet1!B2, is set before Calculate so it is in place while that cell
              // calculates.
              _dataCollector.CurrentCellAddress = curRange.get_Address(false, false, XlReferenceStyle.xlA1, true);
              curRange.Calculate();
              formulas.Add(curRange.Formula);
            }
          }
        }
      }

      _dataCollector.StopCollecting();
      return (_dataCollector.CollectedData, protectedCellEncountered);
    }
  }

  private static string GetFullyQualifiedWorksheetName(Range range) => $"[{((Workbook)range.Worksheet.Parent).Name}]{range.Worksheet.Name}";

  private async Task ShowDrilldownResultsAsync(IEnumerable<DrilldownData> collectedData)
  {
    var drilldownWorksheet = _addWorksheetService.AddNewWorksheetToActiveWorkbook(Resources.DrilldownWorksheetName);
    await using (_indicateLongExcelOperationScopeFactory())
    {
      var reservedTypes = new HashSet<Type>(); // since more resulsets can point to the same type of data record.
      var currentResultsetTopRow = 1;

      foreach (var resultset in collectedData)
      {
        var type = resultset.Entity.GetType();
        if (!reservedTypes.Contains(type))
        {
          var formatter = _formatterFactory.GetFormatter(type);
          // The formatter receives the whole collection, not only this resultset; reservedTypes
          // ensures each entity type is laid out once.
          var formattedData = formatter.Reduce(collectedData);
          var oldCurrentResultsetTopRow = currentResultsetTopRow;

          Range headerRange = drilldownWorksheet.Rows[currentResultsetTopRow];
          formatter.FillHeader(headerRange);

          currentResultsetTopRow++;

          foreach (var row in formattedData)
          {
            await formatter.FillRowAsync(drilldownWorksheet.Rows[currentResultsetTopRow], row);
            currentResultsetTopRow++;
          }

          // Worked example: header on row 1 and three data rows leave the counter at 5, so the
          // block is "1:4", the footer lands on row 5 and the next header on row 6, with no blank
          // row between blocks.
          var completeResultsetRange = drilldownWorksheet.Range[
            $"{oldCurrentResultsetTopRow}:{currentResultsetTopRow - 1}"];

          // since more resulsets can point to the same type of data record, sorting by Excel is necessary
          drilldownWorksheet.Sort.SortFields.Clear();
          // Keys are added in SortColumns order, so the first is the primary key; column indexes
          // are relative to the block, not the sheet.
          foreach (var idx in formatter.SortColumns)
          {
            drilldownWorksheet.Sort.SortFields.Add(
              Key: completeResultsetRange.Columns[idx],
              SortOn: XlSortOn.xlSortOnValues,
              Order: XlSortOrder.xlAscending,
              DataOption: XlSortDataOption.xlSortNormal);
          }

          drilldownWorksheet.Sort.SetRange(completeResultsetRange);
          // xlYes keeps the block's header row out of the sort.
          drilldownWorksheet.Sort.Header = XlYesNoGuess.xlYes;
          drilldownWorksheet.Sort.SortMethod = XlSortMethod.xlPinYin;
          drilldownWorksheet.Sort.Orientation = XlSortOrientation.xlSortColumns;
          drilldownWorksheet.Sort.Apply();

          formatter.FillFooter(drilldownWorksheet.Rows[currentResultsetTopRow]);
          currentResultsetTopRow++;

          reservedTypes.Add(type);
        }
      }

      drilldownWorksheet.Columns.AutoFit();
    }
  }

  private void GetPrecedents(Range range, Dictionary<string, Range> precedents, ref bool protectedCellEncountered)
  {
    // Cells without a formula are leaves; if the starting cell has none, the dictionary stays
    // empty and the caller returns early.
    if (!range.HasFormula)
      return;

    // The external address includes workbook and sheet, so keys are unique across sheets; the
    // dictionary doubles as the visited set, which stops reference cycles.
    var rangeAddress = range.get_Address(ReferenceStyle: XlReferenceStyle.xlA1, External: true);
    if (precedents.ContainsKey(rangeAddress))
      return;

    if (FormulaHelper.ContainsUnNavigatableFunction((string)range.Formula))
      return;

    precedents[rangeAddress] = range;
    var worksheet = range.Worksheet;
    // A cell on a protected sheet is still recorded and recalculated later, but its own precedents
    // are not traced.
    if (worksheet.ProtectContents)
    {
      protectedCellEncountered = true;
      return;
    }
    
    var nextCells = new List<Range>();
    
    var previousCell = range;
    var nextColumn = 1;
    var nextRow = 1;
    // ShowPrecedents draws the tracer arrows; NavigateArrow(true, arrow, link) then selects the
    // cell or range at the end of that link.
    range.ShowPrecedents();

    // True while the current arrow has yielded no new target; it is reset for each arrow, and an
    // arrow that yields nothing, by exception or by an unchanged selection, ends the loop.
    var allRelationsVisited = true;
    while (true)
    {
      try
      {
        range.NavigateArrow(true, nextRow, nextColumn);
      }
      catch
      {
        if (!allRelationsVisited)
        {
          nextColumn = 1;
          allRelationsVisited = true;
          nextRow++;
          continue;
        }
        break;  
      }

      // A selection that differs from the last one is a new precedent: it is queued and the next
      // link of the same arrow is tried; an unchanged selection means this arrow is exhausted.
      if (previousCell.get_Address(ReferenceStyle: XlReferenceStyle.xlA1, External: true) != _excelSelection.Selection.get_Address(ReferenceStyle: XlReferenceStyle.xlA1, External: true))
      {
        allRelationsVisited = false;
        nextCells.Add(_excelSelection.Selection);
        nextColumn++;
        previousCell = _excelSelection.Selection;
      }
      else
      {
        if (allRelationsVisited)
          break;
        nextColumn = 1;
        allRelationsVisited = true;
        nextRow++;
      }
    }
    // Removes the tracer arrows from the worksheet of the last selected cell.
    previousCell.Worksheet.ClearArrows();

    foreach (var nextCell in nextCells)
    {
      // A queued target can be a multi-cell range; each cell inside the used range is followed
      // recursively.
      var intersection = _intersectionWithWorksheetUsedRangeService.Get(nextCell);
      if (intersection is null)
        continue;
      foreach (var relatedCell in intersection.Cells)
        GetPrecedents((Range)relatedCell, precedents, ref protectedCellEncountered);
    }
  }
}
