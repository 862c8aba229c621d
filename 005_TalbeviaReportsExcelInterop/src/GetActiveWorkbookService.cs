/*
 * Resolves the workbook that the shared Excel application currently shows, checking the main
 * thread first. FindActiveWorkbook returns null when neither source has a workbook.
 * GetActiveWorkbook turns that null into a NoActiveWorkbookException for callers that require a
 * workbook.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the active workbook from the excel application object.
    /// </summary>
    public class GetActiveWorkbookService: IGetActiveWorkbook
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;

        public GetActiveWorkbookService(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
        }
        
        /// <inheritdoc />
        public Workbook FindActiveWorkbook()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // When ActiveWorkbook is null, the protected view window's workbook is used instead.
            // The null-conditional keeps a missing protected view window from throwing.
            return _getExcelApplication.Application.ActiveWorkbook ?? _getExcelApplication.Application.ActiveProtectedViewWindow?.Workbook;
        }
        
        /// <inheritdoc />
        public Workbook GetActiveWorkbook() => FindActiveWorkbook() ?? throw new NoActiveWorkbookException();
    }
}
