using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;


namespace Talbevia.Reports.ExcelInterop
{
	public class RefreshRtdAndGiveFunctionsChanceToReturnValueService : IRefreshRtdAndGiveFunctionsChanceToReturnValueService
	{
		private readonly ISwitchToMacroContext _switchToMacroContext;
		private readonly ISwitchToBackgroundThread _switchToBackgroundThread;
		private readonly IGetExcelApplication _getExcelApplication;
		private readonly IDelay _delay;

		public RefreshRtdAndGiveFunctionsChanceToReturnValueService(
			ISwitchToMacroContext switchToMacroContext,
			ISwitchToBackgroundThread switchToBackgroundThread,
			IGetExcelApplication getExcelApplication,
			IDelay delay)
		{
			_switchToMacroContext = switchToMacroContext;
			_switchToBackgroundThread = switchToBackgroundThread;
			_getExcelApplication = getExcelApplication;
			_delay = delay;
		}

		public async Task RefreshAsync(CancellationToken cancellationToken)
		{
			// Waits for any running VBA to finish so RefreshData is not issued during macro
			// execution.
			await _switchToMacroContext.YieldAsync(SwitchToMacroContextVbaBehavior.WaitUntilVbaFinishes);

			cancellationToken.ThrowIfCancellationRequested();

			// If we don't wait at least throttle interval after calling RefreshData(), RTD functions will not have a chance to return any value. Actually, the time
			// can vary a bit so it is safer to wait for multiple of the interval.
			int throttleInterval = _getExcelApplication.Application.RTD.ThrottleInterval;

			try
			{
				// A COM failure during refresh ends the method quietly without waiting.
				_getExcelApplication.Application.RTD.RefreshData();
			}
			catch (COMException)
			{
				return;
			}
			
			// The wait happens on a background thread so the main thread stays free for RTD
			// functions to return values.
			await _switchToBackgroundThread.SwitchAsync();
			// For example, a throttle interval of 2000 ms gives an 8000 ms wait, which can be cut
			// short by cancellation.
			await _delay.DelayAsync(TimeSpan.FromMilliseconds(4 * throttleInterval), cancellationToken);
		}
	}
}
