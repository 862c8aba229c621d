/*
 * Copies a worksheet on the main thread and returns the new copy from the same workbook.
 */
using System;
using System.Reactive.Disposables;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.Exceptions;

namespace Talbevia.Reports.ExcelInterop
{
    public class DuplicateWorksheetService : IDuplicateWorksheet
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IFindWorksheet _findWorksheet;

        public DuplicateWorksheetService(
            IMainThreadAssert mainThreadAssert,
            IFindWorksheet findWorksheet)
        {
            _mainThreadAssert = mainThreadAssert;
            _findWorksheet = findWorksheet;
        }

        public Worksheet Duplicate(Worksheet worksheet)
        {
            _mainThreadAssert.EnsureThreadIsMain();
            var originalIndex = worksheet.Index;
            ((_Worksheet)worksheet).Copy(Type.Missing, worksheet);
            // Passing the original as the After argument places the copy right after it. A sheet
            // at index 3 therefore yields a copy found at index 4, which is why the index was read
            // before copying.
            return _findWorksheet.Get(worksheet.Parent, originalIndex + 1);
        }
    }
}
