/*
 * Worksheet selection item that carries a plain worksheet name.
 */
namespace Talbevia.Reports.Distribution
{
public interface INonBlueprintWorksheetSelectionItem : IWorksheetSelectionItem
{
string WorksheetName { get; }
}
}
