/*
 * Looks up a connection by workbook name and by a name parameter that is described as
 * case-insensitive.
 */
namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IFindConnection
{
    AcumaticaConnection FindByName(
        string workbookName,
        string caseInsensitiveName);
}
