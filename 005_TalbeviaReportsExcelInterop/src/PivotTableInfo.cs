/*
 * Pairs a pivot table with a source range reference string; both are set once in the constructor
 * and are not checked.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	public class PivotTableInfo
	{
		public PivotTable PivotTable { get; }
		public string SourceRangeReference { get; }

		public PivotTableInfo(PivotTable pivotTable, string sourceRangeReference)
		{
			PivotTable = pivotTable;
			SourceRangeReference = sourceRangeReference;
		}
	}
}
