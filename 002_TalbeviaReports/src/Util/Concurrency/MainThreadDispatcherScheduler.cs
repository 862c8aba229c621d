/*
 * Configures MainThreadDispatcherSchedulerBase with the default scheduler and a runner that
 * executes in macro context; it adds no behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Util.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class MainThreadDispatcherScheduler : MainThreadDispatcherSchedulerBase, IMainThreadDispatcherScheduler
    {
        public MainThreadDispatcherScheduler(IDefaultScheduler defaultScheduler, IRunInMacroContext safeRunOnMainThread) : base(defaultScheduler, safeRunOnMainThread)
        {
        }
    }
}
