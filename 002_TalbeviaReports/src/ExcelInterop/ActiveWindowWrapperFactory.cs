/*
 * Builds a WindowWrapper around the handle of the currently active window, after checking that the
 * caller is on the main thread.
 */
using System.Diagnostics.CodeAnalysis;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [ExcludeFromCodeCoverage]
    public class ActiveWindowWrapperFactory : IActiveWindowWrapperFactory
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetActiveWindowHandle _getActiveWindowHandle;

        public ActiveWindowWrapperFactory(
            IMainThreadAssert mainThreadAssert,
            IGetActiveWindowHandle getActiveWindowHandle)
        {
            _mainThreadAssert = mainThreadAssert;
            _getActiveWindowHandle = getActiveWindowHandle;
        }

        public WindowWrapper Create()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            // The handle is read on each Create call, so each wrapper holds whichever window was
            // active when that call passed the main-thread check.
            return new WindowWrapper(_getActiveWindowHandle.ActiveWindowHandle);
        }
    }
}
