/*
 * Starts a scheduled distribution at startup by waiting for the active workbook's add-in socket
 * and then sending it the configured distribution list name. Each step is announced through the
 * run-status notifier.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.NX.Interop
{
    public class SendScheduledDistributionRequestIfNeeded : IRunDistributionListOnStartupIfNeeded
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IEmbeddedWebSocketServer _webSocketServer;
        private readonly IScheduledDistributionSettings _distributionSettings;
        private readonly IScheduledDistributionRunStatusNotifier _scheduledDistributionRunStatusNotifier;

        public SendScheduledDistributionRequestIfNeeded(
            IGetExcelApplication getExcelApplication,
            IEmbeddedWebSocketServer webSocketServer,
            IScheduledDistributionSettings distributionSettings,
            IScheduledDistributionRunStatusNotifier scheduledDistributionRunStatusNotifier)
        {
            _getExcelApplication = getExcelApplication;
            _webSocketServer = webSocketServer;
            _distributionSettings = distributionSettings;
            _scheduledDistributionRunStatusNotifier = scheduledDistributionRunStatusNotifier;
        }

        public async Task RunAsync()
        {
            var distributionListName = _distributionSettings.DistributionListName;
            // A null or empty list name means no scheduled run, so the method returns before
            // touching Excel or the socket.
            if (string.IsNullOrEmpty(distributionListName))
                return;

            var workbookName = _getExcelApplication.Application.ActiveWorkbook.Name;
            // The name is normalized because it is the key for finding the workbook's socket, and
            // the same normalized value appears in every notification.
            workbookName = Utils.NormalizeWorkbookName(workbookName);

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionProgressNotification($"Waiting for workbook '{workbookName}' socket..."));

            // With CancellationToken.None, nothing in this method can cancel the wait for the
            // socket to connect.
            await _webSocketServer.WaitForSocketByWorkbookNameAsync(workbookName, CancellationToken.None, true);

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionProgressNotification($"Workbook '{workbookName}' socket connected."));

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionProgressNotification($"Sending scheduled distribution request to '{workbookName}' socket..."));

            // The request carries only the list name. The send also uses CancellationToken.None,
            // and no reply is awaited here.
            await _webSocketServer.SendToAddinAsync(
                workbookName,
                new ScheduledDistributionRequest
                {
                    DistributionListName = distributionListName
                },
                CancellationToken.None);
        }
    }
}
