/*
 * Reports whether Excel's active cell lies inside a table. The property checks that it runs on the
 * main thread, then reads the active cell's ListObject, which is null when the cell is outside
 * every table.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class IsActiveCellInsideTableService : IIsActiveCellInsideTable
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;

        public IsActiveCellInsideTableService(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
        }

        public bool IsActiveCellInsideAnyTable
        {
            get
            {
                _mainThreadAssert.EnsureThreadIsMain();
                return _getExcelApplication.Application.ActiveCell.ListObject != null;
            }
        }
    }
}
