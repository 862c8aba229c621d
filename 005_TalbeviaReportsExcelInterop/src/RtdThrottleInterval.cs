/*
 * Reads and writes Excel's RTD throttle interval as a TimeSpan, converting from and to whole
 * milliseconds on every access.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
    public class RtdThrottleInterval : IRtdThrottleInterval
    {
        private readonly IGetExcelApplication _getExcelApplication;

        public RtdThrottleInterval(IGetExcelApplication getExcelApplication)
        {
            _getExcelApplication = getExcelApplication;
        }

        public TimeSpan ThrottleInterval
        {
            get => TimeSpan.FromMilliseconds(_getExcelApplication.Application.RTD.ThrottleInterval);
            // The cast truncates fractions, so 250.7 ms is stored as 250.
            set => _getExcelApplication.Application.RTD.ThrottleInterval = (int)value.TotalMilliseconds;
        }
    }
}
