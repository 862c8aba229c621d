// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The rest of _Worksheet; 001's embedded part declares Name, UsedRange and the Range indexer
    /// (reached as worksheet.Range[...] through IndexedProperties).
    /// </summary>
    public partial interface _Worksheet
    {
        Application Application { get; }
        dynamic Parent { get; }
        int Index { get; }
        XlSheetVisibility Visible { get; set; }

        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        Names Names { get; }
        ListObjects ListObjects { get; }
        AutoFilter AutoFilter { get; }
        bool AutoFilterMode { get; set; }
        Protection Protection { get; }
        bool ProtectContents { get; }
        Sort Sort { get; }

        dynamic PivotTables([Optional] object Index);

        void Copy([Optional] object Before, [Optional] object After);
        void Delete();
        void ClearArrows();
        void Activate();
        void Select([Optional] object Replace);

        void Protect([Optional] object Password, [Optional] object DrawingObjects, [Optional] object Contents, [Optional] object Scenarios, [Optional] object UserInterfaceOnly, [Optional] object AllowFormattingCells, [Optional] object AllowFormattingColumns, [Optional] object AllowFormattingRows, [Optional] object AllowInsertingColumns, [Optional] object AllowInsertingRows, [Optional] object AllowInsertingHyperlinks, [Optional] object AllowDeletingColumns, [Optional] object AllowDeletingRows, [Optional] object AllowSorting, [Optional] object AllowFiltering, [Optional] object AllowUsingPivotTables);
        void Unprotect([Optional] object Password);
    }

    /// <summary>The sheet events; the add-in subscribes to none of them.</summary>
    public interface DocEvents_Event
    {
    }

    /// <summary>The coclass interface: the members of _Worksheet and the sheet events.</summary>
    public interface Worksheet : _Worksheet, DocEvents_Event
    {
    }
}
