/*
 * A worksheet selection item that names a single worksheet directly rather than through a
 * blueprint.
 */
namespace Talbevia.Reports.Distribution
{
    public interface INonBlueprintWorksheetSelectionItem : IWorksheetSelectionItem
    {
        string WorksheetName { get; }
    }
}
