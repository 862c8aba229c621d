/*
 * Async-disposable scope that reports whether the workbook was originally protected.
 */
using System;

namespace Talbevia.Reports.ExcelInterop;

public interface IUnprotectWorkbookAndWorksheetsScope : IAsyncDisposable
{
    bool WasOriginallyProtected { get; }
}
