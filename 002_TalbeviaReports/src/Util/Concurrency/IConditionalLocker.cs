/*
 * Synchronous call that runs an action under a lock when a predicate holds.
 */
using System;

namespace Talbevia.Reports.Core.Concurrency
{
    public interface IConditionalLocker
    {
        void LockAndExecuteIf(Func<bool> predicate, Action action);
    }
}
