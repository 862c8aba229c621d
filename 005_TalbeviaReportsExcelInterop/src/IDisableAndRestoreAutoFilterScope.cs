/*
 * Async-disposable scope that takes worksheets through ActivateIfNeeded; await DisposeAsync to end
 * the scope.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IDisableAndRestoreAutoFilterScope : IAsyncDisposable
{
    void ActivateIfNeeded(Worksheet worksheet);
}
