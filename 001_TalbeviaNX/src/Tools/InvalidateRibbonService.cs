/*
 * Asks the add-in's ribbon to redraw its controls after checking that the caller is on the main
 * thread, and reports an inaccessible ribbon as a dedicated exception.
 */
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.NX.Tools
{
    public class InvalidateRibbonService : IInvalidateRibbon
    {
        private readonly IMainThreadAssert _mainThreadAssert;

        public InvalidateRibbonService(IMainThreadAssert mainThreadAssert)
        {
            _mainThreadAssert = mainThreadAssert;
        }

        public void InvalidateRibbon()
        {
            _mainThreadAssert.EnsureThreadIsMain();
            try
            {
                // Instance stays null until the ribbon's OnLoad callback runs, and then nothing is
                // invalidated. A NullReferenceException raised here is rethrown as the
                // add-in-not-initialized exception.
                Ribbon.Instance?.Invalidate();
            }
            catch (System.NullReferenceException)
            {
                throw new RibbonInaccessibleAddinNotInitializedOrDisabledException();
            }
        }
    }
}
