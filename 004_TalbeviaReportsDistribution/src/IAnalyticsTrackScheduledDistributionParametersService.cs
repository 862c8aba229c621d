/*
 * Declares a single void Track method that takes scheduled distribution settings and returns
 * nothing.
 */
using Talbevia.Reports.Core.Distribution;

namespace Talbevia.Reports.Distribution
{
    public interface IAnalyticsTrackScheduledDistributionParametersService
    {
        void Track(IScheduledDistributionSettings settings);
    }
}
