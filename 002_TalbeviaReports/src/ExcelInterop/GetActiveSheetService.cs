/*
 * Reads Excel's active sheet on the main thread. FindActiveSheet returns null and GetActiveSheet
 * throws when the active sheet is not a worksheet.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetActiveSheetService : IGetActiveSheet
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;

        public GetActiveSheetService(
            IMainThreadAssert mainThreadAssert,
            IGetExcelApplication getExcelApplication)
        {
            _mainThreadAssert = mainThreadAssert;
            _getExcelApplication = getExcelApplication;
        }

        public Worksheet? FindActiveSheet()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // The as cast gives null when ActiveSheet is something other than a Worksheet, such as
            // a chart sheet, or when there is no active sheet.
            return _getExcelApplication.Application.ActiveSheet as Worksheet;
        }

        public Worksheet GetActiveSheet()
        {
            return FindActiveSheet()
                   ?? throw new Exception("TODO");
        }
    }
}
