/*
 * Adds a new workbook to the Excel application supplied by the injected provider, renames its
 * first worksheet to a sanitized form of the requested name, and returns that worksheet.
 */
using Microsoft.Office.Interop.Excel;
using Environment = System.Environment;

namespace Talbevia.Reports.ExcelInterop {
  public class CreateWorkbookService : ICreateWorkbook {
    private readonly IGetExcelApplication _getExcelApplication;
    private readonly ISanitizeWorksheetName _sanitizeWorksheetName;

    public CreateWorkbookService(
      IGetExcelApplication getExcelApplication,
      ISanitizeWorksheetName sanitizeWorksheetName) {
      _getExcelApplication = getExcelApplication;
      _sanitizeWorksheetName = sanitizeWorksheetName;
    }

    public Worksheet Create(string initialWorksheetName) {
      // The first worksheet of the new workbook; worksheets are indexed from 1.
      var worksheet = _getExcelApplication.Application.Workbooks.Add().Worksheets[1];
      // The requested name goes through the sanitizer first, so the sheet can end up named
      // differently from what was asked; callers should read the returned worksheet's Name.
      worksheet.Name = _sanitizeWorksheetName.Sanitize(initialWorksheetName);
      return worksheet;
    }
  }
}
