/*
 * Guards code that must run on the main thread: EnsureThreadIsMain throws ThreadIsNotMainException
 * on any other thread and does nothing otherwise.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public class MainThreadAssert : IMainThreadAssert
    {
        private readonly IGetIsCurrentThreadMain _getIsCurrentThreadMain;

        public MainThreadAssert(IGetIsCurrentThreadMain getIsCurrentThreadMain)
        {
            _getIsCurrentThreadMain = getIsCurrentThreadMain;
        }

        public void EnsureThreadIsMain()
        {
            if (!_getIsCurrentThreadMain.IsCurrentThreadMain)
            {
                throw new ThreadIsNotMainException();
            }
        }
    }
}
