/*
 * Chooses how an async method moves on. While VBA-originated code runs anywhere, it gets an
 * immediate awaiter and carries on where it is. Otherwise it gets the awaiter from the
 * queue-to-main-thread factory.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class SwitchToMainThreadService: ISwitchToMainThread
    {
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly Func<IImmediateAwaiter> _immediateAwaiterFactory;
        private readonly Func<IQueueToMainThreadAwaiter> _queueToMainThreadAwaiterFactory;

        public SwitchToMainThreadService(
            IIsVbaExecutionContext isVbaExecutionContext,
            Func<IImmediateAwaiter> immediateAwaiterFactory,
            Func<IQueueToMainThreadAwaiter> queueToMainThreadAwaiterFactory)
        {
            _isVbaExecutionContext = isVbaExecutionContext;
            _immediateAwaiterFactory = immediateAwaiterFactory;
            _queueToMainThreadAwaiterFactory = queueToMainThreadAwaiterFactory;
        }

        public IAwaiter YieldAsync()
        {
            // The flag is checked only at this moment, and the factory makes a new awaiter on each
            // call.
            return _isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere
                ? _immediateAwaiterFactory()
                : _queueToMainThreadAwaiterFactory();
        }
    }
}
