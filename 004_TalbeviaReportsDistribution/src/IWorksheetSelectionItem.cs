namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// One entry of a worksheet selection: a plain worksheet or a blueprint.
    /// </summary>
    public interface IWorksheetSelectionItem
    {
    }
}
