// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;

    public interface SlicerCaches : IEnumerable
    {
    }

    public interface SlicerCache
    {
        Slicers Slicers { get; }
        SlicerPivotTables PivotTables { get; }
    }

    public interface Slicers : IEnumerable
    {
    }

    public interface Slicer
    {
        SlicerCache SlicerCache { get; }
    }

    /// <summary>The pivot tables a slicer cache filters.</summary>
    public interface SlicerPivotTables : IEnumerable
    {
        void AddPivotTable(PivotTable PivotTable);
        void RemovePivotTable(object PivotTable);
    }
}
