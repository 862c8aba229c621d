/*
 * Merges the primary and gentle progress streams and sends each status to the scheduled
 * distribution run notifier as a DistributionProgressNotification, for as long as the instance
 * lives. Disposing it ends the subscription and stops the forwarding.
 */
using System;
using System.Reactive.Linq;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.ProgressReporting;

namespace Talbevia.Reports.Distribution
{
    public class DistributionProgressForwarder : ManagedDisposableBase, IDistributionProgressForwarder
    {
        private readonly IDisposable _subscription;

        public DistributionProgressForwarder(
            IPrimaryProgressObservable primaryProgressObservable,
            IGentleProgressObservable gentleProgressObservable,
            IScheduledDistributionRunStatusNotifier scheduledDistributionRunStatusNotifier)
        {
            _subscription = primaryProgressObservable.PrimaryProgress
                .Merge(gentleProgressObservable.GentleProgress)
                .SelectMany(async status =>
                {
                    await scheduledDistributionRunStatusNotifier.NotifyAsync(new DistributionProgressNotification(status));
                    return status;
                })
                .Subscribe();
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
