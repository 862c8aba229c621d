/*
 * Activates a workbook after asserting that the caller is on the main thread. A COMException from
 * Activate is not rethrown; it is wrapped in FailedToActivateWorkbookException and passed to error
 * telemetry, so activation failures do not reach the caller.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.Analytics;

namespace Talbevia.Reports.ExcelInterop
{
	public class ActivateService : IActivate
	{
		private readonly IMainThreadAssert _mainThreadAssert;
		private readonly IErrorTelemetry _errorTelemetry;

		public ActivateService(IMainThreadAssert mainThreadAssert, IErrorTelemetry errorTelemetry)
		{
			_mainThreadAssert = mainThreadAssert;
			_errorTelemetry = errorTelemetry;
		}

		public void TryActivate(Workbook workbook)
		{
			_mainThreadAssert.EnsureThreadIsMain();

			try
			{
				workbook.Activate();
			}
			catch (COMException comEx)
			{
				_errorTelemetry.TrackErrorIfNeeded(new FailedToActivateWorkbookException(comEx));
			}
		}
	}
}
