/*
 * Raises a static IsActive flag when created and lowers it on disposal. Overlapping instances
 * share one flag, so any disposal clears it.
 */
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public class SupressWorkbookSaveHandlingScope : ManagedDisposableBase
    {
        public static bool IsActive { get; private set; }

        public SupressWorkbookSaveHandlingScope()
        {
            IsActive = true;
        }

        protected override void OnDispose()
        {
            IsActive = false;
        }
    }
}
