/*
 * Deletes a worksheet found by workbook name and worksheet name. DeleteAsync deletes the sheet
 * returned by Get, while DeleteIfExistsAsync reports whether the sheet existed. Both methods yield
 * to the macro context before touching Excel, then share DeleteInternalAsync.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
	public class DeleteWorksheetByNameService : IDeleteWorksheet
	{
		private readonly IFindWorkbook _findWorkbook;
		private readonly IFindWorksheet _findWorksheet;
		private readonly IExcelScopeFactory<INoExcelAlertsScope> _noExcelAlertsScopeFactory;
		private readonly ISwitchToMacroContext _switchToMacroContext;

		public DeleteWorksheetByNameService(
			IFindWorkbook findWorkbook, 
			IFindWorksheet findWorksheet, 
			IExcelScopeFactory<INoExcelAlertsScope> noExcelAlertsScopeFactory,
			ISwitchToMacroContext switchToMacroContext)
		{
			_findWorkbook = findWorkbook;
			_findWorksheet = findWorksheet;
			_noExcelAlertsScopeFactory = noExcelAlertsScopeFactory;
			_switchToMacroContext = switchToMacroContext;
		}

		public async Task DeleteAsync(string workbookName, string worksheetName)
		{
			await _switchToMacroContext.YieldAsync();

			Workbook workbook = _findWorkbook.FindByName(workbookName);
			Worksheet worksheet = _findWorksheet.Get(workbook, worksheetName);

			await DeleteInternalAsync(workbook, worksheet);
		}

		public async Task<bool> DeleteIfExistsAsync(string workbookName, string worksheetName)
		{
			await _switchToMacroContext.YieldAsync();

			Workbook workbook = _findWorkbook.FindByName(workbookName);
			Worksheet worksheet = _findWorksheet.Find(workbook, worksheetName);

			// Find returns null for a missing sheet, which is reported as false with nothing
			// deleted.
			if (worksheet == null)
			{
				return false;
			}

			await DeleteInternalAsync(workbook, worksheet);

			return true;
		}

		private async Task DeleteInternalAsync(Workbook workbook, Worksheet worksheet)
		{
			// The scope is disposed by await using when the method exits, after Delete, and also
			// when Delete throws.
			await using INoExcelAlertsScope _ = await _noExcelAlertsScopeFactory.CreateAsync();
			// Creating the scope awaits, so the method yields to the macro context again before it
			// touches the sheet.
			await _switchToMacroContext.YieldAsync();
			// The sheet is made visible first, so hidden sheets go through the same Delete call as
			// visible ones.
			worksheet.Visible = XlSheetVisibility.xlSheetVisible;
			worksheet.Delete();
		}
	}
}
