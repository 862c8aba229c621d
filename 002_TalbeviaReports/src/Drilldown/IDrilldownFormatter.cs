/*
 * Formats drilldown output: Reduce maps one data sequence to another, separate methods fill
 * header, data and footer rows, and SortColumns exposes column indices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownFormatter
{
IEnumerable< DrilldownData > Reduce( IEnumerable< DrilldownData > data );
void FillHeader( Range row );
Task FillRowAsync( Range row , DrilldownData data );
void FillFooter( Range row );
IEnumerable< int > SortColumns { get; }
}
}
