/*
 * Adds to BeginInvoke dispatch an awaitable way to run an action in macro context.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IRunInMacroContext : IBeginInvoke
    {
        Task RunAsync(Action action);
    }
}
