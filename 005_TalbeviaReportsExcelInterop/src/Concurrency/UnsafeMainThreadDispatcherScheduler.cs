/*
 * Exposes the same scheduler base as IUnsafeMainThreadDispatcherScheduler, handing it a plain
 * IRunOnMainThread runner instead of a macro-context runner.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class UnsafeMainThreadDispatcherScheduler : MainThreadDispatcherSchedulerBase, IUnsafeMainThreadDispatcherScheduler
    {
        /// <summary>
        /// Both arguments go straight to the base unchanged.
        /// </summary>
        public UnsafeMainThreadDispatcherScheduler(IDefaultScheduler defaultScheduler, IRunOnMainThread runOnMainThread) 
            : base(defaultScheduler, runOnMainThread)
        {
        }
    }
}
