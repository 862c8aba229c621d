using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public class GetRangeUnion : IGetRangeUnion
{
    private readonly IGetExcelApplication _getExcelApplication;

    public GetRangeUnion(IGetExcelApplication getExcelApplication)
    {
        _getExcelApplication = getExcelApplication;
    }

    /// <summary>
    /// Null ranges are skipped, a single range is returned as it is, and no range at all gives
    /// null: Excel's Union itself takes at least two ranges and no null.
    /// </summary>
    public Range GetUnion(params Range[] ranges) =>
        ranges
            .Where(x => x != null)
            .Aggregate((Range)null, (union, range) => union == null ? range : _getExcelApplication.Application.Union(union, range));
}
