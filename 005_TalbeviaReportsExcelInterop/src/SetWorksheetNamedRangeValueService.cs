/*
 * Writes a value through Value2 into the range that the given name or address resolves to on the
 * worksheet.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	[ExcludeFromCodeCoverage]
	public class SetWorksheetNamedRangeValueService : ISetWorksheetNamedRangeValue
	{
		public void Set(Worksheet worksheet, string rangeName, object value)
		{
			worksheet.Range[rangeName].Value2 = value;
		}
	}
}
