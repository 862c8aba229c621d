/*
 * Async-disposable scope that is activated per worksheet and ended by disposing it asynchronously.
 */
using System;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IDisableAndRestoreAutoFilterScope : IAsyncDisposable
{
void ActivateIfNeeded( Worksheet worksheet );
}
}
