/*
 * Recalculates Excel ranges while a collector gathers writeback data, uploads that data inside a
 * long-running process, then recalculates and clears the collector. Both public overloads wrap
 * their range calculation in an action and pass it to the private ImportAsync, which runs
 * GetResultAsync. A manual-calculation scope covers the whole process, and a synchronous-function
 * scope covers collecting, uploading and the second calculation. The collector is shared state,
 * used in the order start, calculate, stop, upload, calculate, clear.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Writeback;
using Talbevia.Reports.Writeback.ProjectForecastWriteback;
using Task = System.Threading.Tasks.Task;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Talbevia.Reports;

public class ProjectForecastWritebackHelper
{
    private readonly IWritebackDataCollector _dataCollector;
    private readonly IStartLongRunningProcess _longRunningProcess;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// Factories rather than instances, so each import creates and disposes its own scopes.
    /// </summary>
    private readonly Func<ExcelInterop.IManualExcelCalculationScope> _manualExcelCalculationScopeFactory;
    private readonly Func<ExcelInterop.ISynchronousFunctionCalculationScope> _synchronousCalculationScopeFactory;
    private readonly IProjectForecastUpload _projectForecastUpload;
    private readonly ISwitchToMacroContext _switchToMacroContext;

    public ProjectForecastWritebackHelper(IWritebackDataCollector dataCollector,
        IStartLongRunningProcess longRunningProcess, IMessageBoxService messageBoxService,
        Func<ExcelInterop.IManualExcelCalculationScope> manualCalculationScopeFactory,
        Func<ExcelInterop.ISynchronousFunctionCalculationScope> synchronousCalculationScopeFactory,
        IProjectForecastUpload projectForecastUpload, ISwitchToMacroContext switchToMacroContext)
    {
        _dataCollector = dataCollector;
        _longRunningProcess = longRunningProcess;
        _messageBoxService = messageBoxService;
        _manualExcelCalculationScopeFactory = manualCalculationScopeFactory;
        _synchronousCalculationScopeFactory = synchronousCalculationScopeFactory;
        _projectForecastUpload = projectForecastUpload;
        _switchToMacroContext = switchToMacroContext;
    }

    public Task ImportAsync(IEnumerable<Range> ranges)
    {
        // The sequence is enumerated each time the action runs, which is twice per import.
        return ImportAsync(() =>
        {
            foreach (var range in ranges)
            {
                range.Calculate();
            }
        });
    }

    public Task ImportAsync(Range range)
    {
        return ImportAsync(() => 
        {
            range.Calculate();
        });
    }
    
    private async Task ImportAsync(Action calculate)
    {
        var success = await GetResultAsync(calculate);
        // Runs whether the process reported success or not, after the second calculation has read
        // the collected data.
        _dataCollector.Clear();

        // The info message appears only when ExecuteAsync returns true.
        if (success)
        {
            _messageBoxService.ShowOrScheduleInfo(Properties.Resources.ProjectForecastWritebackTitle,
                Properties.Resources.ProjectForecastImportedSuccessfully);
        }
    }

    private async Task<bool> GetResultAsync(Action calculate)
    {
        // Disposed only after the ExecuteAsync task completes, so both calculations and the upload
        // run under it.
        await using var manualCalculationScope = _manualExcelCalculationScopeFactory();
        return await _longRunningProcess.ExecuteAsync(async progress =>
        {
            // Disposed when the lambda returns, after the second calculation.
            using var _ = _synchronousCalculationScopeFactory();

            _dataCollector.StartCollecting();
            // Only this first calculation runs between StartCollecting and StopCollecting, so only
            // it feeds the collector.
            calculate();
            _dataCollector.StopCollecting();

            try
            {
                // The finally below still recalculates if this await throws.
                await _projectForecastUpload.UploadAsync(progress).WaitOrCancel(progress.CancellationToken);
            }
            finally
            {
                // Calculated again while the collected data holds what the upload wrote, so each
                // cell shows its line's status before the data is cleared.
                calculate();
            }
        });
    }

}
