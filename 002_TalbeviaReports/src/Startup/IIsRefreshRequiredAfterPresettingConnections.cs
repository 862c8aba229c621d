/*
 * Records by workbook name that a refresh is needed after connections are preset, and checks that
 * record by workbook object.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Startup
{
    public interface IIsRefreshRequiredAfterPresettingConnections
    {
        void IndicateRefreshRequiredAfterPresettingConnections(string workbookName);
        bool IsRefreshRequiredAfterPresettingConnections(Workbook workbook);
    }
}
