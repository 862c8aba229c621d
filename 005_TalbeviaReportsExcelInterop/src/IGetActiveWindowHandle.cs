/*
 * Read-only native window handle as an IntPtr; ISetActiveWindowHandle declares the matching
 * setter.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetActiveWindowHandle
    {
        IntPtr ActiveWindowHandle { get; }
    }
}
