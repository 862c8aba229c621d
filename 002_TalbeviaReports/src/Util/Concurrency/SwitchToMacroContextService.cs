/*
 * Chooses how an async continuation resumes. YieldAsync first pumps pending messages when on the
 * safe main-thread context, then returns a new awaiter from a factory: an immediate one during a
 * VBA execution, otherwise one that queues the continuation to macro context.
 */
using System;

namespace Talbevia.Reports.Util.Concurrency
{
    public class SwitchToMacroContextService : ISwitchToMacroContext
    {
        public SwitchToMacroContextService(IIsSafeMainThreadContext isSafeMainThreadContext, IIsVbaExecutionContext isVbaExecutionContext, IDoEvents doEvents, Func<IImmediateAwaiter> immediateAwaiterFactory, Func<IQueueToMacroContextAwaiter> queueToMacroContextAwaiterFactory)
        {
            _isSafeMainThreadContext = isSafeMainThreadContext;
            _isVbaExecutionContext = isVbaExecutionContext;
            _doEvents = doEvents;
            _immediateAwaiterFactory = immediateAwaiterFactory;
            _queueToMacroContextAwaiterFactory = queueToMacroContextAwaiterFactory;
        }

        public IAwaiter YieldAsync()
        {
            if (_isSafeMainThreadContext.Value)
            {
                _doEvents.DoEvents();
            }

            // During VBA the continuation runs in place without queuing; every other case goes
            // through the macro-context queue.
            if (_isVbaExecutionContext.IsVba)
            {
                return _immediateAwaiterFactory();
            }

            return _queueToMacroContextAwaiterFactory();
        }

        private readonly IIsSafeMainThreadContext _isSafeMainThreadContext;
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly IDoEvents _doEvents;
        private readonly Func<IImmediateAwaiter> _immediateAwaiterFactory;
        private readonly Func<IQueueToMacroContextAwaiter> _queueToMacroContextAwaiterFactory;
    }
}
