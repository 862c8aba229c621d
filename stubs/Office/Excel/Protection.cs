// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    public interface Protection
    {
        bool AllowFormattingCells { get; }
        bool AllowFormattingColumns { get; }
        bool AllowFormattingRows { get; }
        bool AllowInsertingColumns { get; }
        bool AllowInsertingRows { get; }
        bool AllowInsertingHyperlinks { get; }
        bool AllowDeletingColumns { get; }
        bool AllowDeletingRows { get; }
        bool AllowSorting { get; }
        bool AllowFiltering { get; }
        bool AllowUsingPivotTables { get; }
    }
}
