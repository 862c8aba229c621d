/*
 * Defines a name for a range, after asserting that the caller is on the main thread.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
	public class AddNamedReferenceToRangeService : IAddNamedReferenceToRange
	{
		private readonly IMainThreadAssert _mainThreadAssert;

		public AddNamedReferenceToRangeService(IMainThreadAssert mainThreadAssert)
		{
			_mainThreadAssert = mainThreadAssert;
		}

		public void AddToOwnWorksheet(Range refersTo, string name)
		{
			_mainThreadAssert.EnsureThreadIsMain();

			// Adding through the Names collection of the range's own worksheet makes the name
			// worksheet-scoped rather than workbook-scoped.
			refersTo.Worksheet.Names.Add(name, refersTo);
		}
	}
}
