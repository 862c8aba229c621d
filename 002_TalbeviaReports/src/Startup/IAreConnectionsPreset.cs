/*
 * Checks by workbook name whether connections are preset, and marks a workbook object as preset.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Startup
{
    public interface IAreConnectionsPreset
    {
        bool AreConnectionsPreset(string workbookName);
        void IndicateConnectionsPreset(Workbook workbook);
    }
}
