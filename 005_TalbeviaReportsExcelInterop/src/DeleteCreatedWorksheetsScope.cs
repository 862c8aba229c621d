/*
 * Records the names of the workbook's worksheets when the scope is created, and on disposal
 * deletes every worksheet whose name is not among them. The constructor takes the snapshot.
 * Disposal reports a progress message, then opens three scopes in turn: one for suppressing
 * alerts, one for indicating a long operation, and one for manual calculation. It deletes the
 * unmatched sheets while all three are open, and the await using declarations close them in
 * reverse order afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop {
  public interface IDeleteCreatedWorksheetsScope : IManagedDisposable { }

  public sealed class DeleteCreatedWorksheetsScope : ManagedAsyncDisposableBase,  IDeleteCreatedWorksheetsScope {
    private readonly IGentleProgressEventSource _gentleProgressEventSource;
    private readonly Excel.Workbook _workbook;
    private readonly IExcelScopeFactory<INoExcelAlertsScope> _noExcelAlertsScopeFactory;
    private readonly IExcelScopeFactory<IManualExcelCalculationScope> _manualExcelCalculationScopeFactory;
    private readonly IExcelScopeFactory<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
    private readonly ISet<string> _existingWorksheetNames;
    
    public DeleteCreatedWorksheetsScope(
      IGentleProgressEventSource gentleProgressEventSource,
      object workbook,
      IExcelScopeFactory<INoExcelAlertsScope> noExcelAlertsScopeFactory,
      IExcelScopeFactory<IManualExcelCalculationScope> manualExcelCalculationScopeFactory,
      IExcelScopeFactory<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory
    ) {
      _gentleProgressEventSource = gentleProgressEventSource;
      _workbook = (Excel.Workbook)workbook;
      _noExcelAlertsScopeFactory = noExcelAlertsScopeFactory;
      _manualExcelCalculationScopeFactory = manualExcelCalculationScopeFactory;
      _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
      // Names are lowered and the set also ignores case, so "Sheet1" and "SHEET1" count as one
      // name. A sheet that existed before but is renamed later no longer matches and will be
      // deleted.
      _existingWorksheetNames = new HashSet<string>(
        _workbook
          .Worksheets
          .OfType<Excel.Worksheet>()
          .Select(x => x.Name.ToLowerInvariant()),
        StringComparer.OrdinalIgnoreCase
      );
    }

    protected override async Task OnDisposeAsync() {
      _gentleProgressEventSource.ReportProgress("Deleting temporary worksheets...");
      await using INoExcelAlertsScope _ = await _noExcelAlertsScopeFactory.CreateAsync();
      await using IIndicateLongExcelOperationScope __ = await _indicateLongExcelOperationScopeFactory.CreateAsync();
      // All three scopes are opened before any sheet is removed, so each deletion runs with alerts
      // suppressed and calculation set to manual.
      await using IManualExcelCalculationScope ___ = await _manualExcelCalculationScopeFactory.CreateAsync();
      // Sheets are matched only by their current name, so a sheet created during the scope and
      // then given a name that was in the snapshot is kept.
      _workbook
        .Worksheets
        .OfType<Excel.Worksheet>()
        .Where(x => !_existingWorksheetNames.Contains(x.Name.ToLowerInvariant()))
        .ForEach(x => x.Delete());
    }
  }
}
