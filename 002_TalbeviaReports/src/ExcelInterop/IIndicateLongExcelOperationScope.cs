/*
 * Scope that can be disposed synchronously or asynchronously, with a write-only workbook to
 * activate.
 */
using System;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IIndicateLongExcelOperationScope : IAsyncDisposable , IDisposable
{
Workbook WorkbookToActivate{ set; }
}
}
