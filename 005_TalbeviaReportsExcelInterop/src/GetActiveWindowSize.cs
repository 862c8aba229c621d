/*
 * Reads the size and two style flags of the window whose handle is held by the shared handle
 * service, using two user32 calls. TryGet reads the handle at call time, so it always uses
 * whatever handle was stored last. Any exception raised inside the block ends in a null result
 * instead of a SizeInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Attempts to use arcane voodoo magic on a valid window handle to retrieve window dimensions.
    /// </summary>
    public class GetActiveWindowSize : IGetActiveWindowSize
    {
        /// <summary>
        /// These are bit masks tested against the style value, and a flag counts as set only when
        /// all of its bits are present.
        /// </summary>
        private const long _wsMaximize = 16777216;
        private const long _wsMinimize = 0x20000000;
        private const int _gwlStyle = -16;

        private readonly IGetActiveWindowHandle _getActiveWindowHandle;

        public GetActiveWindowSize(IGetActiveWindowHandle getActiveWindowHandle)
        {
            _getActiveWindowHandle = getActiveWindowHandle;
        }

        public SizeInfo TryGet()
        {
            var windowHandle = _getActiveWindowHandle.ActiveWindowHandle;
            try
            {
                // Width and height come from the rectangle edges, so Left 100 and Right 1380 give
                // a width of 1280.
                NativeMethods.GetWindowRect(windowHandle, out var rect);
                var windowLong = NativeMethods.GetWindowLong(windowHandle, _gwlStyle);
                return new SizeInfo(
                    rect.Right - rect.Left, 
                    rect.Bottom - rect.Top,
                    (windowLong & _wsMaximize) == _wsMaximize,
                    (windowLong & _wsMinimize) == _wsMinimize
                );
            }
            catch
            {
                return null;
            }
        }

        private static class NativeMethods
        {
            // voodoo magic
            [DllImport("user32.dll")]
            public static extern bool GetWindowRect(IntPtr hwnd, out Rectangle rect);
            [DllImport("user32.dll", SetLastError = true)]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        }
    }
}
