/*
 * Turns off Excel's DisplayAlerts for the lifetime of the scope and turns it back on when the
 * scope is disposed asynchronously, after yielding to the macro context. If alerts were already
 * off, the setting is left untouched in both places.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class NoExcelAlertsScope : ManagedAsyncDisposableBase, INoExcelAlertsScope
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        /// <summary>
        /// Read once in the constructor; when true, the constructor sets alerts off and disposal
        /// sets them back to true.
        /// </summary>
        private readonly bool _oldDisplayAlerts;

        public NoExcelAlertsScope(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication, ISwitchToMacroContext switchToMacroContext)
        {
            _getExcelApplication = getExcelApplication;
            _switchToMacroContext = switchToMacroContext;
            _oldDisplayAlerts = _getExcelApplication.Application.DisplayAlerts;

            mainThreadAssert.EnsureThreadIsMain();

            if(_oldDisplayAlerts)
                _getExcelApplication.Application.DisplayAlerts = false;
        }

        protected override async Task OnDisposeAsync()
        {
            if (_oldDisplayAlerts)
            {
                await _switchToMacroContext.YieldAsync();
                _getExcelApplication.Application.DisplayAlerts = true;
            }
        }
    }
}
