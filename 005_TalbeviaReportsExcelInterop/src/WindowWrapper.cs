/*
 * Wraps a raw window handle so it can be passed where Windows Forms expects an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace Talbevia.Reports.ExcelInterop
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
