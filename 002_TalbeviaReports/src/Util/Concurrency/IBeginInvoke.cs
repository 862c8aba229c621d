/*
 * Dispatches an action through a single BeginInvoke call that returns no result.
 */
using System;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IBeginInvoke
    {
        void BeginInvoke(Action action);
    }
}
