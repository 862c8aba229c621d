/*
 * Declares a single parameterless, Task-returning RunAsync that has no inputs and no result.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Distribution
{
    public interface IRunDistributionListOnStartupIfNeeded
    {
        Task RunAsync();
    }
}
