using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports
{
    /// <summary>
    /// Makes Excel ask the Reports ribbon's getters again, on Excel's main thread; nothing happens
    /// before the ribbon has loaded.
    /// </summary>
    public class InvalidateRibbonService(IMainThreadAssert mainThreadAssert) : IInvalidateRibbon
    {
        public void InvalidateRibbon()
        {
            mainThreadAssert.EnsureThreadIsMain();
            Ribbon.Instance?.Invalidate();
        }
    }
}
