using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.Core.Shutdown;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    /// <summary>
    /// A wrapper around <see cref="IDangerousRunInMacroContext"/> which ensures that changes to Excel object model are not attempted while
    /// saving a file is in progress (changing excel object model while save is in progress causes documents of this file to be left with
    /// corrupted hash value and make Excel think that user modified the file and prompt the file is to be saved when it is closed).
    /// </summary>
    /// <remarks>
    /// Prefer <see cref="IBeginInvoke"/> over this <see cref="IRunInMacroContext"/> (if possible).
    /// </remarks>
    [ExcludeFromCodeCoverage] // calls to external API
    public class RunInMacroContextService: PreventObjectModelCorruptionBeginInvoke, IRunInMacroContext
    {
        /// <summary>
        /// Passes true, so background callers also wait for macro-originated code to finish before
        /// queuing into macro context.
        /// </summary>
        public RunInMacroContextService(
            IIsSaveInProgressObservable isSaveInProgressObservable,
            IAsyncExecutor asyncExecutor,
            IDangerousRunInMacroContext dangerousRunInMacroContext,
            IGetIsCurrentThreadMain getIsCurrentThreadMain,
            IIsVbaExecutionContext isVbaExecutionContext,
            IDelay delay,
            IShutdownCancellationManager globalShutdownCancellationManager)
            : base(isSaveInProgressObservable, asyncExecutor, dangerousRunInMacroContext, delay, isVbaExecutionContext, getIsCurrentThreadMain, globalShutdownCancellationManager, true)
        {
        }
    }
}
