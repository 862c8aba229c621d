/*
 * Chooses the awaiter that moves an async method off its thread. Normally it returns a
 * background-thread awaiter. While VBA-originated code runs it returns an immediate awaiter, so
 * the caller keeps running where it is.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class SwitchToBackgroundThreadService: ISwitchToBackgroundThread
    {
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly Func<IImmediateAwaiter> _immediateAwaiterFactory;
        private readonly Func<IBackgroundThreadAwaiter> _backgroundThreadAwaiterFactory;

        public SwitchToBackgroundThreadService(
            IIsVbaExecutionContext isVbaExecutionContext,
            Func<IImmediateAwaiter> immediateAwaiterFactory,
            Func<IBackgroundThreadAwaiter> backgroundThreadAwaiterFactory)
        {
            _isVbaExecutionContext = isVbaExecutionContext;
            _immediateAwaiterFactory = immediateAwaiterFactory;
            _backgroundThreadAwaiterFactory = backgroundThreadAwaiterFactory;
        }

        public IAwaiter SwitchAsync()
        {
            // The flag is read once per call, and each call gets a fresh awaiter from its factory.
            return _isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere
                ? _immediateAwaiterFactory()
                : _backgroundThreadAwaiterFactory();
        }
    }
}
