using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Distribution
{
    /// <summary>
    /// Appends each notice as a line to the scheduler's log file (TALBEVIA_LOG_FILE). Without a
    /// log file the notices go nowhere.
    /// </summary>
    public class ScheduledDistributionRunStatusNotifier : IScheduledDistributionRunStatusNotifier
    {
        private readonly IScheduledDistributionSettings _settings;
        // Notices may arrive concurrently (progress is forwarded without waiting), so writes are
        // serialised to keep lines whole.
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        public ScheduledDistributionRunStatusNotifier(IScheduledDistributionSettings settings)
        {
            _settings = settings;
        }

        public async Task NotifyAsync(ScheduledDistributionRunStatusNotification notification)
        {
            if (notification == null)
                throw new ArgumentNullException(nameof(notification));

            var logFile = _settings.LogFile;
            if (string.IsNullOrEmpty(logFile))
                return;

            var line = string.Format(
                CultureInfo.InvariantCulture,
                "{0:yyyy-MM-ddTHH:mm:ss.fffZ} [{1}] {2}{3}",
                DateTime.UtcNow,
                notification.Status,
                notification.Message,
                Environment.NewLine);
            var bytes = Encoding.UTF8.GetBytes(line);

            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // ReadWrite sharing lets the scheduler read the file while Excel writes to it.
                using (var stream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 4096, useAsync: true))
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is ArgumentException)
            {
                // A log that cannot be written must not break the distribution run itself.
                Trace.TraceWarning($"Could not write the scheduled distribution status to '{logFile}': {ex.Message}");
            }
            finally
            {
                _writeLock.Release();
            }
        }
    }
}
