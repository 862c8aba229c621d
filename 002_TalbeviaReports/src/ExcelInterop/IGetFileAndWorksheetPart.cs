/*
 * Extracts the file and worksheet part of a reference string, offering Get and Find variants.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IGetFileAndWorksheetPart
{
string Get( string fullyQualifiedReference );
string Find( string reference );
}
}
