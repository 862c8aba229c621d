/*
 * Looks up an open workbook by name through the Excel application's Workbooks collection, turning
 * a bad-index COM error into a null result.
 */
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class FindWorkbookService : IFindWorkbook
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ISpecializeComException _specializeComException;

        public FindWorkbookService(IGetExcelApplication getExcelApplication, ISpecializeComException specializeComException)
        {
            _getExcelApplication = getExcelApplication;
            _specializeComException = specializeComException;
        }

        public Microsoft.Office.Interop.Excel.Workbook FindByName(string workbookName)
        {
            try
            {
                // The indexer throws a COMException when no workbook has that name. The filter
                // maps only the bad-index kind to null; any other COM error is not caught and
                // reaches the caller.
                return _getExcelApplication.Application.Workbooks[workbookName];
            }
            catch (COMException exception) when (_specializeComException.Specialize(exception) is BadIndexComException)
            {
                return null;
            }
        }
    }
}
