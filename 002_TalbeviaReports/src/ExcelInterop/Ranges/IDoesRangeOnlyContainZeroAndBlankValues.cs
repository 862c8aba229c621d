/*
 * Reports whether a range contains nothing but zero or blank values.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
public interface IDoesRangeOnlyContainZeroAndBlankValues
{
bool DoesOnlyContainZeroOrBlankValues( Range range );
}
}
