/*
 * Resolves a range reference string to a Range at application level.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetApplicationRange
{
Range Get( string rangeReference );
}
}
