using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// The worksheet is appended after the last sheet; when the name is taken, a unique variant of
    /// it is used.
    /// </summary>
    public class AddWorksheetToActiveWorkbookService : IAddWorksheetToActiveWorkbook
    {
        private readonly IAddWorksheet _addWorksheet;

        public AddWorksheetToActiveWorkbookService(IAddWorksheet addWorksheet)
        {
            _addWorksheet = addWorksheet;
        }

        public Worksheet AddNewWorksheetToActiveWorkbook(string worksheetName)
        {
            return _addWorksheet.Add(worksheetName);
        }
    }
}
