/*
 * Extends IBeginInvoke with RunAsync, which takes an Action and returns an awaitable Task.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IRunInMacroContext : IBeginInvoke
    {
        Task RunAsync(System.Action action);
    }
}
