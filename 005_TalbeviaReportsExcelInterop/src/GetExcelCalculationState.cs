/*
 * Reports the calculation state of the shared Excel application, such as whether a recalculation
 * is pending or running. The main thread is checked on every read.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the calculation state.
    /// </summary>
    public class GetExcelCalculationState : IGetExcelCalculationState
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetExcelCalculationState(IGetExcelApplication getExcelApplication, IMainThreadAssert mainThreadAssert)
        {
            _getExcelApplication = getExcelApplication;
            _mainThreadAssert = mainThreadAssert;
        }

        public XlCalculationState CalculationState
        {
            get
            {
                _mainThreadAssert.EnsureThreadIsMain();
                // The value is read from Excel on each access and is not cached between calls.
                return _getExcelApplication.Application.CalculationState;
            }
        }
    }
}
