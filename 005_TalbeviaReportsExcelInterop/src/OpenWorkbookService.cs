/*
 * Opens a workbook by path through the Excel application, after checking that the call runs on the
 * main thread. Only the file name is passed, and every other Workbooks.Open option is Type.Missing
 * so Excel applies its defaults. A null result and any exception from the open are both rethrown
 * as CouldNotOpenWorkbookUnderPath carrying the path.
 */
using System;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// See also <see cref="IOpenWorkbook"/> invariants.
    /// </summary>
    public class OpenWorkbookService : IOpenWorkbook
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;

        public OpenWorkbookService(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
        }

        public Workbook Open(string path)
        {
            // Sits outside the try, so a wrong-thread failure surfaces as is rather than wrapped
            // with the path.
            _mainThreadAssert.EnsureThreadIsMain();
            try
            {
                var workbook = _getExcelApplication.Application.Workbooks.Open(
                    FileName: path,
                    UpdateLinks: Type.Missing,
                    ReadOnly: Type.Missing,
                    Format: Type.Missing,
                    Password: Type.Missing,
                    WriteResPassword: Type.Missing,
                    IgnoreReadOnlyRecommended: Type.Missing,
                    Origin: Type.Missing,
                    Delimiter: Type.Missing,
                    Editable: Type.Missing,
                    Notify: Type.Missing,
                    Converter: Type.Missing,
                    AddToMru: Type.Missing,
                    Local: Type.Missing,
                    CorruptLoad: Type.Missing
                );
                return workbook
                    // Not sure if Excel can return null without throwing.
                    ?? throw new WorkbookWithSameNameAlreadyOpenException();
            }
            catch (Exception e)
            {
                // This also catches the exception thrown for a null result just above, so callers
                // see that case only as the inner exception.
                throw new CouldNotOpenWorkbookUnderPath(path, e);
            }
        }
    }
}
