using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    /// <summary>
    /// Provides methods to check if the current thread is the main (UI) thread.
    /// </summary>
    public class MainThreadAssert: IMainThreadAssert
    {
        private readonly IGetIsCurrentThreadMain _getIsCurrentThreadMain;

        public MainThreadAssert(IGetIsCurrentThreadMain getIsCurrentThreadMain)
        {
            _getIsCurrentThreadMain = getIsCurrentThreadMain;
        }

        /// <summary>
        /// Throws an exception if the current thread is not the main (UI) thread.
        /// </summary>
        public void EnsureThreadIsMain()
        {
            // The check is delegated to IGetIsCurrentThreadMain, so callers and tests decide what
            // counts as the main thread; this method only turns a false answer into
            // ThreadIsNotMainException.
            if (!_getIsCurrentThreadMain.IsCurrentThreadMain)
            {
                throw new ThreadIsNotMainException();
            }
        }
    }
}
