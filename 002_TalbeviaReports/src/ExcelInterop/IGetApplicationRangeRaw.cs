/*
 * Same shape as IGetApplicationRange: a reference string goes in and a Range comes out.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetApplicationRangeRaw
{
Range Get( string rangeReference );
}
}
