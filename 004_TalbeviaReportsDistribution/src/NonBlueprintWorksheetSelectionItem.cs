/*
 * Plain worksheet selection entry; as a struct it compares equal by name, which the parser tests
 * rely on.
 */
namespace Talbevia.Reports.Distribution
{
    public struct NonBlueprintWorksheetSelectionItem : INonBlueprintWorksheetSelectionItem
    {
        public NonBlueprintWorksheetSelectionItem(string worksheetName)
        {
            WorksheetName = worksheetName;
        }

        public string WorksheetName { get; }
    }
}
