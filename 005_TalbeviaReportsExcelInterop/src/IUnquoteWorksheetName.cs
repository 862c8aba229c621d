/*
 * Removes the quotes from a worksheet name when they are present and returns the resulting string.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IUnquoteWorksheetName
    {
        string UnquoteIfNeeded(string worksheetName);
    }
}
