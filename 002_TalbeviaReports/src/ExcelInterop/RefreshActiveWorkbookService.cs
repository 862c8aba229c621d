using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;

namespace Talbevia.Reports.ExcelInterop
{
    public class RefreshActiveWorkbookService : IRefreshActiveWorkbookService
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IGetActiveWorkbook _getActiveWorkbook;
        private readonly IClearCachesForNonOfflineConnections _clearCachesForNonOfflineConnections;
        private readonly IResetWorkbookScope _resetWorkbookScope;
        private readonly IExcelRecalculateAll _excelRecalculateAll;
        private readonly IEnsureCalculationFinished _ensureCalculationFinished;
        private readonly IGetWorkbookOptions _getWorkbookOptions;
        private readonly IRefreshPivotTablesAndExternalRanges _refreshPivotTablesAndExternalRanges;
        private readonly IUpdateWorkbookLastRefreshInfo _updateWorkbookLastRefreshInfo;
        private readonly INotifyRefreshCompleted _notifyRefreshCompleted;

        public RefreshActiveWorkbookService(ISwitchToMacroContext switchToMacroContext, IGetActiveWorkbook getActiveWorkbook,
            IClearCachesForNonOfflineConnections clearCachesForNonOfflineConnections, IResetWorkbookScope resetWorkbookScope,
            IExcelRecalculateAll excelRecalculateAll, IEnsureCalculationFinished ensureCalculationFinished, IGetWorkbookOptions getWorkbookOptions,
            IRefreshPivotTablesAndExternalRanges refreshPivotTablesAndExternalRanges, IUpdateWorkbookLastRefreshInfo updateWorkbookLastRefreshInfo, INotifyRefreshCompleted notifyRefreshCompleted)
        {
            _switchToMacroContext = switchToMacroContext;
            _getActiveWorkbook = getActiveWorkbook;
            _clearCachesForNonOfflineConnections = clearCachesForNonOfflineConnections;
            _resetWorkbookScope = resetWorkbookScope;
            _excelRecalculateAll = excelRecalculateAll;
            _ensureCalculationFinished = ensureCalculationFinished;
            _getWorkbookOptions = getWorkbookOptions;
            _refreshPivotTablesAndExternalRanges = refreshPivotTablesAndExternalRanges;
            _updateWorkbookLastRefreshInfo = updateWorkbookLastRefreshInfo;
            _notifyRefreshCompleted = notifyRefreshCompleted;
        }

        /// <summary>
        /// Recalculates the active workbook and waits for its functions to finish; pivot tables and
        /// external data ranges follow when the workbook's options ask for it, and then the refresh is
        /// told complete (the VBA refresh callbacks). ClearCache first
        /// drops the cached server data of the connections that can load it again. Nothing
        /// happens without an active workbook.
        /// </summary>
        public async Task RefreshActiveWorkbookAsync(CacheClearingBehavior cacheClearingBehavior, CancellationToken? token = null)
        {
            var cancellationToken = token ?? CancellationToken.None;

            await _switchToMacroContext.YieldAsync();
            var workbook = _getActiveWorkbook.FindActiveWorkbook();
            if (workbook is null) return;

            var workbookName = workbook.Name;
            if (cacheClearingBehavior == CacheClearingBehavior.ClearCache)
            {
                _clearCachesForNonOfflineConnections.ClearCachesForNonOfflineConnections(workbookName);
            }

            // Stored before the recalculation, so that LASTREFRESHDATE and LASTREFRESHBY show this refresh.
            _updateWorkbookLastRefreshInfo.UpdateWorkbookLastRefreshInfo(workbookName);

            // New connection scopes, so the recalculation does not get back the function results
            // and cancelled tokens of the former ones.
            _resetWorkbookScope.ResetWorkbookScope(workbookName);

            await _excelRecalculateAll.BeginRecalculationAsync(cancellationToken);
            await _ensureCalculationFinished.EnsureAsync(RtdRefreshBehavior.Refresh, cancellationToken);

            if (_getWorkbookOptions.GetWorkbookOptions(workbookName).RefreshExternalDataOnRefresh)
            {
                await _refreshPivotTablesAndExternalRanges.RefreshAsync(workbookName, cancellationToken);
            }

            _notifyRefreshCompleted.NotifyRefreshCompleted();
        }
    }
}
