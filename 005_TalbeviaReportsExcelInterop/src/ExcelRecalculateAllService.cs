/*
 * Starts a full Excel recalculation. It checks for cancellation, awaits a switch into the macro
 * context, checks for cancellation again, and then calls CalculateFull on the application obtained
 * from the injected provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class ExcelRecalculateAllService : IExcelRecalculateAll
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IGetExcelApplication _getExcelApplication;

        public ExcelRecalculateAllService(ISwitchToMacroContext switchToMacroContext, IGetExcelApplication getExcelApplication)
        {
            _switchToMacroContext = switchToMacroContext;
            _getExcelApplication = getExcelApplication;
        }

        public async Task BeginRecalculationAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await _switchToMacroContext.YieldAsync();
            // Checked again after the switch because cancellation may arrive while waiting; the
            // token is not passed on, so it is not observed once CalculateFull begins.
            cancellationToken.ThrowIfCancellationRequested();

            _getExcelApplication.Application.CalculateFull();
        }
    }
}
