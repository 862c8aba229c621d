/*
 * Returns the Excel active cell for callers of IGetExcelActiveCell, read on each access from the
 * application that the injected IGetExcelApplication provides.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetExcelActiveCellService : IGetExcelActiveCell
    {
        private readonly IGetExcelApplication _getExcelApplication;

        public GetExcelActiveCellService(
            IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
        }

        public Range ActiveCell => _getExcelApplication.Application.ActiveCell;
    }
}
