/*
 * Unions any number of ranges, passed as params, and returns one Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetRangeUnion
{
    Range GetUnion(params Range[] ranges);
}
