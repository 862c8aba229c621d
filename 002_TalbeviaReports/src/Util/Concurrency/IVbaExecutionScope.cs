/*
 * Disposable scope that runs an async worker through a synchronous Run call.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Util.ResourceManagement;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IVbaExecutionScope : IDisposable
    {
        void Run(Func<Task> worker);
    }
}
