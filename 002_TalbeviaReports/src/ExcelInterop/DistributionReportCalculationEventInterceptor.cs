using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// The Reports add-in computes its functions inside Excel itself, so the calculation that
    /// distribution and zero hiding wait for is Excel's own: it starts when the caller's manual
    /// calculation scope closes and is awaited here; a refresh is the add-in's refresh of the
    /// workbook. The add-in has no attachment formulas and keeps its connections inside the
    /// workbook, so a copy needs nothing more.
    /// </summary>
    public class DistributionReportCalculationEventInterceptor : IDistributionReportCalculationEventInterceptor
    {
        private readonly IEnsureCalculationFinished _ensureCalculationFinished;
        private readonly IRefreshActiveWorkbookService _refreshActiveWorkbookService;
        private readonly IFindWorkbook _findWorkbook;
        private readonly IActivate _activate;

        public DistributionReportCalculationEventInterceptor(IEnsureCalculationFinished ensureCalculationFinished,
            IRefreshActiveWorkbookService refreshActiveWorkbookService, IFindWorkbook findWorkbook, IActivate activate)
        {
            _ensureCalculationFinished = ensureCalculationFinished;
            _refreshActiveWorkbookService = refreshActiveWorkbookService;
            _findWorkbook = findWorkbook;
            _activate = activate;
        }

        /// <summary>
        /// No one else calculates the workbook, so there is no one to tell; the wait follows in
        /// EnsureCalculationFinishedAsync.
        /// </summary>
        public Task SignalToWaitForCalculationFinishedAsync(string workbookName, bool shouldRecalculateAttachmentFormulas, string emailSendingOptions, string emailTo, CancellationToken cancellationToken) =>
            Task.CompletedTask;

        /// <summary>
        /// The functions return through RTD, so RTD is refreshed once Excel's calculation ends.
        /// </summary>
        public Task EnsureCalculationFinishedAsync(string workbookName, CancellationToken cancellationToken) =>
            _ensureCalculationFinished.EnsureAsync(RtdRefreshBehavior.Refresh, cancellationToken);

        /// <summary>
        /// The refresh acts on the active workbook, so the distributed one is activated first.
        /// </summary>
        public Task RefreshWorkbook(string workbookName, CancellationToken cancellationToken)
        {
            _activate.TryActivate(_findWorkbook.FindByName(workbookName));
            return _refreshActiveWorkbookService.RefreshActiveWorkbookAsync(CacheClearingBehavior.KeepCache, cancellationToken);
        }

        public void HandleWorkbookCopy(Workbook sourceWorkbook, string copiedWorkbookPath, CopyWorkbookFormulasMode formulasMode, string copiedWorkbookPassword)
        {
            // The copy carries the workbook's connections sheet, if kept, and nothing lives outside it.
        }

        public Task<bool> DoesWorkbookContainAttachmentFormulasAsync(Workbook workbook, IReadOnlyCollection<string> selectedTabs) =>
            Task.FromResult(false);
    }
}
