/*
 * Appends a worksheet after the last sheet of a workbook, which is the active workbook when Add is
 * used. The sheet gets a unique name based on the requested one and the requested visibility.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	public class AddWorksheetService : IAddWorksheet
	{
		private readonly IGetActiveWorkbook _getActiveWorkbook;
		private readonly IGetUniqueWorksheetName _getUniqueWorksheetName;

		public AddWorksheetService(IGetActiveWorkbook getActiveWorkbook, IGetUniqueWorksheetName getUniqueWorksheetName)
		{
			_getActiveWorkbook = getActiveWorkbook;
			_getUniqueWorksheetName = getUniqueWorksheetName;
		}

		public Worksheet Add(string worksheetName)
		{
			return AddToWorkbook(_getActiveWorkbook.GetActiveWorkbook(), worksheetName);
		}

		public Worksheet AddToWorkbook(
			Workbook workbook,
			string worksheetName,
			XlSheetVisibility sheetVisibility = XlSheetVisibility.xlSheetVisible)
		{
			// Sheets is 1-based and also counts chart sheets, so indexing by Count picks the very
			// last sheet of any kind; with three sheets this is Sheets[3].
			var worksheetToAddAfter = workbook.Sheets[workbook.Sheets.Count];
			var worksheet = (Worksheet)workbook.Worksheets.Add(After: worksheetToAddAfter);
			// The requested name passes through the uniqueness service, so the final name can
			// differ; callers should read Name from the returned sheet.
			worksheet.Name = _getUniqueWorksheetName.Get(workbook, worksheetName);
			worksheet.Visible = sheetVisibility;

			return worksheet;
		}
	}
}
