/*
 * Exposes the shared main-thread scheduler base as IMainThreadDispatcherScheduler and adds no
 * behaviour of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class MainThreadDispatcherScheduler : MainThreadDispatcherSchedulerBase, IMainThreadDispatcherScheduler
    {
        /// <summary>
        /// The runner given to the base is an IRunInMacroContext, which is the only thing setting
        /// this apart from UnsafeMainThreadDispatcherScheduler.
        /// </summary>
        public MainThreadDispatcherScheduler(IDefaultScheduler defaultScheduler, 
            IRunInMacroContext safeRunOnMainThread) 
            : base(defaultScheduler, safeRunOnMainThread)
        {

        }
    }
}
