/*
 * Picks the awaiter for moving an async method into macro context. The choice depends on whether
 * VBA-originated code is running and on the VBA behavior the caller chose.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class SwitchToMacroContextService: ISwitchToMacroContext
    {
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly IGetIsCurrentThreadMain _getIsCurrentThreadMain;
        private readonly Func<IImmediateAwaiter> _immediateAwaiterFactory;
        private readonly Func<IQueueToMacroContextAwaiter> _queueToMacroContextAwaiterFactory;

        public SwitchToMacroContextService(
            IIsVbaExecutionContext isVbaExecutionContext,
            IGetIsCurrentThreadMain getIsCurrentThreadMain,
            Func<IImmediateAwaiter> immediateAwaiterFactory,
            Func<IQueueToMacroContextAwaiter> queueToMacroContextAwaiterFactory)
        {
            _isVbaExecutionContext = isVbaExecutionContext;
            _getIsCurrentThreadMain = getIsCurrentThreadMain;
            _immediateAwaiterFactory = immediateAwaiterFactory;
            _queueToMacroContextAwaiterFactory = queueToMacroContextAwaiterFactory;
        }

        public IAwaiter YieldAsync()
        {
            // The parameterless form behaves as DoNotSwitchAndContinueImmediatelyWhenVbaActive.
            return YieldAsync(SwitchToMacroContextVbaBehavior.DoNotSwitchAndContinueImmediatelyWhenVbaActive);
        }

        public IAwaiter YieldAsync(SwitchToMacroContextVbaBehavior switchToMacroContextVbaBehavior)
        {
            // With no VBA running, the caller always queues. With VBA running and any behavior
            // except WaitUntilVbaFinishes, it continues immediately. With WaitUntilVbaFinishes
            // while VBA runs, it continues immediately only if already on the main thread, and
            // otherwise queues. For example, a background caller asking to wait while VBA runs
            // gets the queuing awaiter.
            switch (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
            {
                case false:
                    return _queueToMacroContextAwaiterFactory();
                case true when switchToMacroContextVbaBehavior != SwitchToMacroContextVbaBehavior.WaitUntilVbaFinishes:
                    return _immediateAwaiterFactory();
                default:
                    return _getIsCurrentThreadMain.IsCurrentThreadMain
                        ? _immediateAwaiterFactory()
                        : _queueToMacroContextAwaiterFactory();
            }
        }
    }
}
