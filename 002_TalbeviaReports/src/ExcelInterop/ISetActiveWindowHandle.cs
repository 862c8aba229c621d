/*
 * Write-only setter for the active window handle that IGetActiveWindowHandle reads.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface ISetActiveWindowHandle
{
IntPtr ActiveWindowHandle { set; }
}
}
