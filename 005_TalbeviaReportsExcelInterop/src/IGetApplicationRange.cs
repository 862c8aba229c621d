/*
 * Two interfaces of identical shape turn a reference string into a Range; one of them is marked
 * Raw.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetApplicationRange
{
    Range Get(string rangeReference);
}

public interface IGetApplicationRangeRaw
{
    Range Get(string rangeReference);
}
