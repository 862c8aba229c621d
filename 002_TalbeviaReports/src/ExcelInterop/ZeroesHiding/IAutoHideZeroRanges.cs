using Microsoft.Office.Interop.Excel;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    /// <summary>
    /// Remembers selected ranges as worksheet-scoped names so they can be re-checked and hidden or
    /// unhidden after later recalculations.
    /// </summary>
    public partial interface IAutoHideZeroRanges
    {
    }
}
