using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetRangeUnion
{
    /// <summary>
    /// Union of two ranges.
    /// </summary>
    Range GetUnion(Range first, Range second);

    /// <summary>
    /// Union of any number of ranges.
    /// </summary>
    Range GetUnion(IReadOnlyCollection<Range> ranges);
}
