// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public interface PivotTable
    {
        string Name { get; set; }
        int CacheIndex { get; set; }
        dynamic SourceData { get; set; }
        Range TableRange1 { get; }

        PivotCache PivotCache();
        void ChangePivotCache(object PivotCache);
        bool RefreshTable();
    }
}
