/*
 * Async-disposable scope for long operations; WorkbookToActivate is write-only, so callers cannot
 * read it back.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IIndicateLongExcelOperationScope : IAsyncDisposable
    {
        Workbook WorkbookToActivate { set; }
    }
}
