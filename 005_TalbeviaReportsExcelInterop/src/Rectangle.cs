/*
 * Sequential layout keeps Left, Top, Right and Bottom in this order, matching the native four-int
 * RECT used in interop.
 */
using System.Runtime.InteropServices;

namespace Talbevia.Reports.ExcelInterop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Rectangle
    {
        public int Left;

        public int Top;

        public int Right;

        public int Bottom;
    }
}
