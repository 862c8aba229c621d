/*
 * Synchronous double-checked execution: the predicate is tested before and after taking the lock,
 * and the action runs only while the lock is held, so at most one action runs at a time.
 */
using System;

namespace Talbevia.Reports.Core.Concurrency
{
    public class ConditionalLocker : IConditionalLocker
    {
        public void LockAndExecuteIf(Func<bool> predicate, Action action)
        {
            if (!predicate())
            {
                return;
            }

            lock (_lockObject)
            {
                if (!predicate())
                {
                    return;
                }

                action();
            }
        }

        private readonly object _lockObject = new object();
    }
}
