/*
 * GetAsync reports availability as an AdvancedFeaturesAvailability value, while EnsureAsync
 * returns only a Task; both can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface IGetAdvancedFeaturesAvailable
{
    Task<AdvancedFeaturesAvailability> GetAsync(CancellationToken token = default);

    Task EnsureAsync(CancellationToken token = default);
}
