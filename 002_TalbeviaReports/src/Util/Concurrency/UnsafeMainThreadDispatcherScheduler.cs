/*
 * Configures MainThreadDispatcherSchedulerBase with the default scheduler and a plain main-thread
 * runner, where MainThreadDispatcherScheduler passes a macro-context runner instead.
 */
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Util.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class UnsafeMainThreadDispatcherScheduler : MainThreadDispatcherSchedulerBase, IUnsafeMainThreadDispatcherScheduler
    {
        public UnsafeMainThreadDispatcherScheduler(IDefaultScheduler defaultScheduler, IRunOnMainThread runOnMainThread) : base(defaultScheduler, runOnMainThread)
        {
        }
    }
}
