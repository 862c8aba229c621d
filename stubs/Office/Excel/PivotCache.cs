// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public interface PivotCache
    {
        int Index { get; }
        dynamic SourceData { get; set; }
        XlPivotTableSourceType SourceType { get; }
    }
}
