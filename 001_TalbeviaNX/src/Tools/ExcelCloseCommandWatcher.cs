using System;
using System.Windows.Forms;

using Autofac;

using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Core;

namespace Talbevia.NX.Tools
{
	/// <summary>
	/// Subclass WndProc of Excel's main window so we can listen for close buttons and other close commands which
	/// we can not obtain any other way
	/// </summary>
	public class ExcelCloseCommandWatcher : NativeWindow, IDisposable
	{
		const int WM_SYSCOMMAND = 0x0112;
		const int WM_CLOSE = 0x0010;
		const long SC_COMMAND_MASK = 0xFFF0;
		const long SC_CLOSE = 0xF060;

		public bool IsClosing { get; private set; }

		public ExcelCloseCommandWatcher() => SubclassExcelTopLevelWindow();

		void SubclassExcelTopLevelWindow() =>
			AssignHandle(new(ServiceLocator.Container.Resolve<IGetExcelApplication>().Application.Hwnd));

		protected override void WndProc(ref Message m)
		{
			// The low four bits of a system command are used internally, so they are masked out
			var wParam = m.WParam.ToInt64();

			// && binds tighter than ||: either a system close command or any WM_CLOSE sets the
			// flag.
			if (
				m.Msg == WM_SYSCOMMAND &&
				(wParam & SC_COMMAND_MASK) == SC_CLOSE ||
				m.Msg == WM_CLOSE
			)
			{
				// Never reset, so a cancelled close still leaves IsClosing true.
				IsClosing = true;
			}

			// Always passed on, so the watcher observes closing without blocking it.
			base.WndProc(ref m);
		}

		public void Dispose() => ReleaseHandle();
	}
}
