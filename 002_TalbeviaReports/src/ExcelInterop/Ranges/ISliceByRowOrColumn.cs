/*
 * Splits a range into a sequence of slices, by row or by column as the orientation argument
 * chooses.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Excel;

using Talbevia.Reports.ExcelInterop.ZeroesHiding;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
public interface ISliceByRowOrColumn
{
IEnumerable< Range > Slice( Range range , RowsOrColumnsOrientation orientation );
}
}
