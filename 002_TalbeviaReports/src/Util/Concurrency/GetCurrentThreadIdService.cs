/*
 * Reports the managed thread id of whichever thread reads the property.
 */
using System.Threading;

namespace Talbevia.Reports.Util.Concurrency
{
    public class GetCurrentThreadIdService : IGetCurrentThreadId
    {
        public int CurrentThreadId => Thread.CurrentThread.ManagedThreadId;
    }
}
