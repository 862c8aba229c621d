/*
 * Decides whether the caller is on the main thread by comparing the current managed thread id with
 * the main thread id; both are read anew on each access.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public class GetIsCurrentThreadMain : IGetIsCurrentThreadMain
    {
        public GetIsCurrentThreadMain(IGetCurrentThreadId getCurrentThreadId, IGetMainThreadId getMainThreadId)
        {
            _getCurrentThreadId = getCurrentThreadId;
            _getMainThreadId = getMainThreadId;
        }

        public bool IsCurrentThreadMain => _getCurrentThreadId.CurrentThreadId == _getMainThreadId.MainThreadId;

        private readonly IGetCurrentThreadId _getCurrentThreadId;
        private readonly IGetMainThreadId _getMainThreadId;
    }
}
