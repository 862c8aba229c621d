// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The rest of _Workbook; 001's embedded part declares Application, Close, FullName, Name,
    /// Names and SaveCopyAs.
    /// </summary>
    public partial interface _Workbook
    {
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        Sheets Charts { get; }
        dynamic ActiveSheet { get; }
        SlicerCaches SlicerCaches { get; }
        string Password { get; set; }
        bool ProtectStructure { get; }
        bool AutoSaveOn { get; set; }

        void Activate();
        void ApplyTheme(string Filename);
        void BreakLink(string Name, XlLinkType Type);
        PivotCaches PivotCaches();
        void RefreshAll();
        void Protect([Optional] object Password, [Optional] object Structure, [Optional] object Windows);
        void Unprotect([Optional] object Password);

        void SaveAs([Optional] object Filename, [Optional] object FileFormat, [Optional] object Password, [Optional] object WriteResPassword, [Optional] object ReadOnlyRecommended, [Optional] object CreateBackup, [Optional, DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode, [Optional] object ConflictResolution, [Optional] object AddToMru, [Optional] object TextCodepage, [Optional] object TextVisualLayout, [Optional] object Local);
    }

    /// <summary>The workbook events; the add-in subscribes to none of them.</summary>
    public interface WorkbookEvents_Event
    {
    }

    /// <summary>The coclass interface: the members of _Workbook and the workbook events.</summary>
    public interface Workbook : _Workbook, WorkbookEvents_Event
    {
    }
}
