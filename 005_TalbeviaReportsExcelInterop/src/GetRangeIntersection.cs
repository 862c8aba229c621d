using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public class GetRangeIntersection : IGetRangeIntersection
{
    private readonly IGetExcelApplication _getExcelApplication;

    public GetRangeIntersection(IGetExcelApplication getExcelApplication)
    {
        _getExcelApplication = getExcelApplication;
    }

    /// <summary>
    /// Null when the ranges don't overlap.
    /// </summary>
    public Range GetIntersection(Range first, Range second) => _getExcelApplication.Application.Intersect(first, second);
}
