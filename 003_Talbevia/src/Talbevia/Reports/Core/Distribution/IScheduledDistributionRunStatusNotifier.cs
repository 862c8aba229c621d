using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Distribution
{
    public interface IScheduledDistributionRunStatusNotifier
    {
        /// <summary>
        /// Reports one status of a scheduled run to the scheduler; safe to call concurrently.
        /// </summary>
        Task NotifyAsync(ScheduledDistributionRunStatusNotification notification);
    }
}
