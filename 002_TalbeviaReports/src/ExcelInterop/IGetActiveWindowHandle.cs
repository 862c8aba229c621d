/*
 * Read side of the active window handle; ISetActiveWindowHandle declares the write side.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetActiveWindowHandle
{
IntPtr ActiveWindowHandle { get; }
}
}
