/*
 * Returns the source range reference text of a pivot table, read from its pivot cache. The result
 * is null when the cache is not fed by a worksheet range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	public static class PivotCacheExtensions
	{
		public static string FindSourceRangeReference(this PivotTable pivotTable)
		{
			PivotCache pivotCache = pivotTable.PivotCache();
			return pivotCache.FindSourceRangeReference();
		}

		public static string FindSourceRangeReference(this PivotCache pivotCache)
		{
			bool isWorksheetRangeSource = pivotCache.SourceType == XlPivotTableSourceType.xlDatabase;
			if (!isWorksheetRangeSource)
			{
				return null;
			}

			// SourceData is cast with as, so a non-string value also gives null.
			var sourceDataText = pivotCache.SourceData as string;

			// Example of source path:
			// 'C:\Some folder with spaces\[My Excel workBook.xlsx]My Sheet Name'!R1C1:R10C2
			return sourceDataText;
		}
	}
}
