/*
 * Coordinates calculation for distribution reports, keyed by workbook name: callers signal a wait,
 * ensure calculation has finished, refresh, handle workbook copies and check for attachment
 * formulas. Of the async members, only the attachment check takes no CancellationToken, and the
 * copy handler is synchronous.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.Reports.ExcelInterop;

public interface IDistributionReportCalculationEventInterceptor
{
    Task SignalToWaitForCalculationFinishedAsync(string workbookName, bool shouldRecalculateAttachmentFormulas, string emailSendingOptions, string emailTo, CancellationToken cancellationToken);
    Task EnsureCalculationFinishedAsync(string workbookName, CancellationToken cancellationToken);
    /// <summary>
    /// Returns a Task even though the name has no Async suffix, so it must be awaited like the
    /// others.
    /// </summary>
    Task RefreshWorkbook(string workbookName, CancellationToken cancellationToken);
    void HandleWorkbookCopy(Workbook sourceWorkbook, string copiedWorkbookPath, CopyWorkbookFormulasMode formulasMode, string copiedWorkbookPassword);
    Task<bool> DoesWorkbookContainAttachmentFormulasAsync(Workbook workbook, IReadOnlyCollection<string> selectedTabs);
}
