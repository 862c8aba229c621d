using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.Core.Shutdown;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    /// <summary>
    /// A wrapper around <see cref="IDangerousRunOnMainThread"/> which ensures that changes to Excel object model are not attempted while
    /// saving a file is in progress (changing excel object model while save is in progress causes documents of this file to be left with
    /// corrupted hash value and make Excel think that user modified the file and prompt the file is to be saved when it is closed).
    /// </summary>
    [ExcludeFromCodeCoverage] // calls to external API
    public class RunOnMainThreadService: PreventObjectModelCorruptionBeginInvoke, IRunOnMainThread
    {
        /// <summary>
        /// Passes false, so this service does not wait for macro-originated code; it only waits for
        /// a save to end.
        /// </summary>
        public RunOnMainThreadService(
            IIsSaveInProgressObservable isSaveInProgressObservable,
            IAsyncExecutor asyncExecutor,
            IDangerousRunOnMainThread dangerousRunOnMainThread,
            IGetIsCurrentThreadMain getIsCurrentThreadMain,
            IIsVbaExecutionContext isVbaExecutionContext,
            IDelay delay,
            IShutdownCancellationManager globalShutdownCancellationManager)
            : base(isSaveInProgressObservable, asyncExecutor, dangerousRunOnMainThread, delay, isVbaExecutionContext, getIsCurrentThreadMain, globalShutdownCancellationManager, false)
        {
        }
    }
}
