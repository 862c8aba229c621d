using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.NX.Tools.Interop
{
    public interface IDoesWorkbookContainAttachmentFormulas
    {
        /// <summary>
        /// True when a formula on one of the named worksheets calls an attachment function.
        /// </summary>
        Task<bool> VerifyAsync(Workbook workbook, IReadOnlyCollection<string> selectedTabs);
    }
}
