/*
 * Limits a range to the part that lies inside its worksheet's used range, with the intersection
 * itself done by IGetRangeIntersection. The result may be null, and callers treat that as no
 * overlap.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetIntersectionWithWorksheetUsedRangeService: IGetIntersectionWithWorksheetUsedRange
    {
        private readonly IGetRangeIntersection _getRangeIntersection;

        public GetIntersectionWithWorksheetUsedRangeService(IGetRangeIntersection getRangeIntersection)
        {
            _getRangeIntersection = getRangeIntersection;
        }

        public Range? Get(Range range)
        {
            return _getRangeIntersection.GetIntersection(range.Cells, range.Worksheet.UsedRange);
        }
    }
}
