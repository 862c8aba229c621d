/*
 * Positional record holding a reference's file name, worksheet name and unqualified part, with
 * value equality.
 */
namespace Talbevia.Reports.ExcelInterop {
    public record ReferenceComponentsInfo(string Filename, string WorksheetName, string UnqualifiedReference);
}
