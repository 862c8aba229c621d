// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial interface _Application
    {
        /// <summary>
        /// Excel's Range property takes parameters; C# declares it as an indexer renamed Range, as
        /// 001 does for _Worksheet, and callers reach it as application.Range[...] through
        /// IndexedProperties.
        /// </summary>
        [IndexerName("Range")]
        Range this[object Cell1, [Optional] object Cell2] { get; }

        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        dynamic ActiveSheet { get; }
        Range ActiveCell { get; }
        WorksheetFunction WorksheetFunction { get; }
        Window ActiveWindow { get; }
        ProtectedViewWindow ActiveProtectedViewWindow { get; }
        dynamic Selection { get; }
        RTD RTD { get; }
        dynamic HinstancePtr { get; }

        XlCalculation Calculation { get; set; }
        XlCalculationState CalculationState { get; }
        XlMousePointer Cursor { get; set; }
        bool DisplayAlerts { get; set; }
        bool EnableEvents { get; set; }
        bool Interactive { get; set; }
        bool ScreenUpdating { get; set; }
        dynamic StatusBar { get; set; }

        void CalculateFull();

        void Goto([Optional] object Reference, [Optional] object Scroll);

        dynamic ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, [Optional] object ToReferenceStyle, [Optional] object ToAbsolute, [Optional] object RelativeTo);

        dynamic GetSaveAsFilename([Optional] object InitialFilename, [Optional] object FileFilter, [Optional] object FilterIndex, [Optional] object Title, [Optional] object ButtonText);

        Range Intersect(Range Arg1, Range Arg2);

        Range Union(Range Arg1, Range Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10, [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20, [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30);

        dynamic Run([Optional] object Macro,
            [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5,
            [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10,
            [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15,
            [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
            [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25,
            [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30);
    }

    public delegate void AppEvents_AfterCalculateEventHandler();
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);

    /// <summary>The application events the add-in subscribes to.</summary>
    public interface AppEvents_Event
    {
        event AppEvents_AfterCalculateEventHandler AfterCalculate;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
    }

    /// <summary>The coclass interface: the members of _Application and the application events.</summary>
    public interface Application : _Application, AppEvents_Event
    {
    }

    public interface RTD
    {
        int ThrottleInterval { get; set; }
        void RefreshData();
    }

    /// <summary>Excel's worksheet functions called from code.</summary>
    public interface WorksheetFunction
    {
        dynamic Transpose(object Arg1);
    }
}
