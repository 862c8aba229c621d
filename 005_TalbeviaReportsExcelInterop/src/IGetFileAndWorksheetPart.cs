/*
 * Extracts the file-and-worksheet part of a reference string, through either Get or Find.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetFileAndWorksheetPart
    {
        string Get(string fullyQualifiedReference);

        string Find(string reference);
    }
}
