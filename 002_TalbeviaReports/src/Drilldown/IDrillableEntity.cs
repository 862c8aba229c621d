namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// Marks a record that a worksheet function hands to the drilldown collector. Its runtime type
    /// picks the formatter that lays it out on the drilldown sheet.
    /// </summary>
    public interface IDrillableEntity
    {
    }
}
