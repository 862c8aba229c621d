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
      // Despite its name, this variable holds the first worksheet of the new workbook, not the
      // workbook itself. Worksheets are indexed from 1.
      var workbook = _getExcelApplication.Application.Workbooks.Add().Worksheets[1];
      // The requested name passes through sanitization before assignment, so the caller's raw text
      // is never set directly.
      workbook.Name = _sanitizeWorksheetName.Sanitize(initialWorksheetName);
      return workbook;
    }
  }
}
