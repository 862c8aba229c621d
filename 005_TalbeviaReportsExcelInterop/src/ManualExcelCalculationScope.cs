/*
 * Puts Excel into manual calculation for the lifetime of the scope and restores the earlier mode
 * when the scope is disposed asynchronously. Construction must happen on the main thread. If Excel
 * was already manual, neither construction nor disposal writes the setting.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// A scope class which manages setting the excel calculation mode to manual during its lifetime.
    /// </summary>
    public sealed class ManualExcelCalculationScope : ManagedAsyncDisposableBase, IManualExcelCalculationScope
    {
        /// <summary>
        /// Captured once in the constructor; it decides both whether the mode is changed and what
        /// value disposal writes back.
        /// </summary>
        private readonly XlCalculation _preScopeCalculationMode;

        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ISwitchToMacroContext _switchToMacroContext;

        public ManualExcelCalculationScope(IGetExcelApplication getExcelApplication, IMainThreadAssert mainThreadAssert, ISwitchToMacroContext switchToMacroContext)
        {
            mainThreadAssert.EnsureThreadIsMain();
            _getExcelApplication = getExcelApplication;
            _switchToMacroContext = switchToMacroContext;

            var application = _getExcelApplication.Application;
            _preScopeCalculationMode = application.Calculation;

            if (_preScopeCalculationMode != XlCalculation.xlCalculationManual)
                application.Calculation = XlCalculation.xlCalculationManual;
        }

        protected override async Task OnDisposeAsync()
        {
            if (_preScopeCalculationMode != XlCalculation.xlCalculationManual)
            {
                // The captured mode is written back only after awaiting the yield to the macro
                // context, not on whatever context the disposal happens to continue on.
                await _switchToMacroContext.YieldAsync();
                _getExcelApplication.Application.Calculation = _preScopeCalculationMode;
            }
        }
    }
}
