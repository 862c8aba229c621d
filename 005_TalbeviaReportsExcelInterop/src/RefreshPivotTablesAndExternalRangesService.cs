/*
 * Refreshes all data in the workbook with the given name after switching to Excel's macro context.
 * The token is checked both before and after that switch. A name with no matching workbook makes
 * the call do nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class RefreshPivotTablesAndExternalRangesService : IRefreshPivotTablesAndExternalRanges
    {
        private readonly Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext _switchToMacroContext;
        private readonly IFindWorkbook _findWorkbook;

        public RefreshPivotTablesAndExternalRangesService(Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext switchToMacroContext, IFindWorkbook findWorkbook)
        {
            _switchToMacroContext = switchToMacroContext;
            _findWorkbook = findWorkbook;
        }

        public async Task RefreshAsync(string workbookName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await _switchToMacroContext.YieldAsync();

            // A cancellation requested while waiting at the yield is caught here, before any
            // refresh starts.
            cancellationToken.ThrowIfCancellationRequested();

            _findWorkbook.FindByName(workbookName)?.RefreshAll();
        }
    }
}
