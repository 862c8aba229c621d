/*
 * Deletes a worksheet given the workbook and sheet names; the IfExists variant returns a bool
 * instead of a plain Task.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop;

public interface IDeleteWorksheet
{
    Task DeleteAsync(string workbookName, string worksheetName);

    Task<bool> DeleteIfExistsAsync(string workbookName, string worksheetName);
}
