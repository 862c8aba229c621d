/*
 * Builds a WindowWrapper around the handle of the currently active window, after asserting that
 * the caller is on the main thread.
 */
using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	[ExcludeFromCodeCoverage]
	public class ActiveWindowWrapperFactory : IActiveWindowWrapperFactory
	{
		private readonly IMainThreadAssert _mainThreadAssert;
		private readonly IGetActiveWindowHandle _getActiveWindowHandle;

		public ActiveWindowWrapperFactory(IMainThreadAssert mainThreadAssert, IGetActiveWindowHandle getActiveWindowHandle)
		{
			_mainThreadAssert = mainThreadAssert;
			_getActiveWindowHandle = getActiveWindowHandle;
		}

		public WindowWrapper Create()
		{
			_mainThreadAssert.EnsureThreadIsMain();
			// The handle is read each time Create is called, so each new wrapper holds whichever
			// window was active at that moment.
			return new WindowWrapper(_getActiveWindowHandle.ActiveWindowHandle);
		}
	}
}
