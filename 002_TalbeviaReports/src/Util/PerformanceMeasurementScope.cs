/*
 * Times an operation from construction until OnDispose and, when asked, shows start and end
 * messages through an info message box service resolved from Common.Container. Enter only forwards
 * to the constructor.
 */
using System.Diagnostics;
using Autofac;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Util
{
    public class PerformanceMeasurementScope : ManagedDisposableBase
    {
        readonly Stopwatch _stopwatch;
        readonly string _operationName;
        readonly bool _useMessageBox;

        public PerformanceMeasurementScope(string operationName, bool useMessageBox, bool shouldIndicateStart)
        {
            _stopwatch = new Stopwatch();
            // The stopwatch starts before the optional start message, so showing that message
            // counts toward the measured time.
            _stopwatch.Start();

            _operationName = operationName;
            _useMessageBox = useMessageBox;

            // A start message needs both flags; shouldIndicateStart alone shows nothing.
            if (shouldIndicateStart && _useMessageBox)
            {
                Common.Container.Resolve<IMessageBoxService>().ShowOrScheduleInfo("Talbevia performance measurement", $"Beginning {_operationName}");
            }
        }

        public static PerformanceMeasurementScope Enter(string operationName, bool useMessageBox, bool shouldIndicateStart)
        {
            return new PerformanceMeasurementScope(operationName, useMessageBox, shouldIndicateStart);
        }

        protected override void OnDispose()
        {
            _stopwatch.Stop();

            // Dividing milliseconds by 1000.0 keeps the fraction: 1534 ms is reported as 1.534
            // seconds.
            string message = $"Operation '{_operationName}' completed in {_stopwatch.ElapsedMilliseconds / 1000.0} seconds";
            if (_useMessageBox)
            {
                Common.Container.Resolve<IMessageBoxService>().ShowOrScheduleInfo("Talbevia performance measurement", message);
            }
        }
    }
}
