/*
 * Turns off a workbook's AutoSave for the lifetime of the scope and turns it back on at disposal,
 * but only if AutoSave was on when the scope was created. The property is read and written through
 * dynamic dispatch on the workbook. Disposal first yields to the macro context through the
 * injected switcher before it writes.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop {
  public interface IDisabledExcelAutoSaveScope : IManagedDisposable { }

  public class DisabledExcelAutoSaveScope : ManagedAsyncDisposableBase, IDisabledExcelAutoSaveScope {
    private readonly ISwitchToMacroContext _switchToMacroContext;
    private readonly IGetExcelApplication _getExcelApplication;
    private readonly Microsoft.Office.Interop.Excel.Workbook _workbook;
    private readonly bool _previousAutoSaveState;

    public DisabledExcelAutoSaveScope(
      [JetBrains.Annotations.NotNull] object workbook,
      [NotNull] ISwitchToMacroContext switchToMacroContext,
      [NotNull] IGetExcelApplication getExcelApplication) {
      _switchToMacroContext = switchToMacroContext;
      _getExcelApplication = getExcelApplication;
      _workbook = (Microsoft.Office.Interop.Excel.Workbook)workbook;
      // This must be read before SetAutoSaveOnValueSafe runs, because that method's guard depends
      // on it. When it is false, both the disable here and the later re-enable are skipped.
      _previousAutoSaveState = GetAutoSaveOnValue();
      SetAutoSaveOnValueSafe(false);
    }

    protected override async Task OnDisposeAsync() {
      await _switchToMacroContext.YieldAsync();
      SetAutoSaveOnValueSafe(true);
    }

    /// <summary>
    /// Returning the workbook as dynamic makes AutoSaveOn resolve at run time instead of through
    /// the typed interop interface.
    /// </summary>
    private dynamic GetVbaWorkbook() {
      return _workbook;
    }

    private bool GetAutoSaveOnValue() {
      return GetVbaWorkbook().AutoSaveOn;
    }

    private void SetAutoSaveOnValueSafe(bool enabled) {
      if (!_previousAutoSaveState) return;
      GetVbaWorkbook().AutoSaveOn = enabled;
    }
  }
}
