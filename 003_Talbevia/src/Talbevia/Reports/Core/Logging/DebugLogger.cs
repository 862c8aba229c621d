using System.Diagnostics;
using System.Globalization;

namespace Talbevia.Reports.Core.Logging
{
    /// <summary>
    /// Writes to the trace listeners (the debugger output by default), in every build
    /// configuration.
    /// </summary>
    public class DebugLogger : IDebugLogger
    {
        public void WriteLine(string format, params object[] args)
        {
            // Without args the text is not a format string, so braces in it (e.g. an exception
            // message) must not be parsed.
            var message = args == null || args.Length == 0
                ? format
                : string.Format(CultureInfo.InvariantCulture, format, args);

            Trace.WriteLine(message);
        }
    }
}
