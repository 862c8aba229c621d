/*
 * Marks a worksheet selection entry without blueprint syntax and keeps its trimmed name to be used
 * as is.
 */
namespace Talbevia.Reports.Distribution
{
    public struct NonBlueprintWorksheetSelectionItem : INonBlueprintWorksheetSelectionItem
    {
        public string WorksheetName { get; }

        public NonBlueprintWorksheetSelectionItem(string worksheetName)
        {
            WorksheetName = worksheetName;
        }
    }
}
