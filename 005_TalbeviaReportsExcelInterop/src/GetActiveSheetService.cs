/*
 * Resolves the worksheet that is active in the shared Excel application. The lookup first asserts
 * that the call runs on the main thread. FindActiveSheet yields null when the active sheet object
 * is not a Worksheet, and GetActiveSheet turns that null into an InvalidOperationException.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the active sheet from the excel application object.
    /// </summary>
    public class GetActiveSheetService: IGetActiveSheet
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;

        public GetActiveSheetService(IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
        }
        
        /// <inheritdoc />
        public Worksheet FindActiveSheet()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // The as cast returns null instead of throwing when the active sheet is of another
            // type.
            return _getExcelApplication.Application.ActiveSheet as Worksheet;
        }

        /// <inheritdoc />
        public Worksheet GetActiveSheet() => FindActiveSheet() ?? throw new InvalidOperationException("There is no active sheet!");
    }
}
