/*
 * Maps an arbitrary string to a worksheet name through a single Sanitize call.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface ISanitizeWorksheetName
    {
        string Sanitize(string name);
    }
}
