// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The application's outgoing event interface, implemented by the add-in's own event sink
    /// (AppEventsSinkBase), which passes itself to the connection point of this IID. Only the events
    /// that sink implements are declared; each DispId is the one the sink gives its method.
    /// </summary>
    [Guid("00024413-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface AppEvents
    {
        [DispId(1565)]
        void NewWorkbook(Workbook Wb);

        [DispId(1558)]
        void SheetSelectionChange(object Sh, Range Target);

        [DispId(1559)]
        void SheetBeforeDoubleClick(object Sh, Range Target, ref bool Cancel);

        [DispId(1560)]
        void SheetBeforeRightClick(object Sh, Range Target, ref bool Cancel);

        [DispId(1561)]
        void SheetActivate(object Sh);

        [DispId(1562)]
        void SheetDeactivate(object Sh);

        [DispId(1563)]
        void SheetCalculate(object Sh);

        [DispId(1564)]
        void SheetChange(object Sh, Range Target);

        [DispId(1567)]
        void WorkbookOpen(Workbook Wb);

        [DispId(1568)]
        void WorkbookActivate(Workbook Wb);

        [DispId(1569)]
        void WorkbookDeactivate(Workbook Wb);

        [DispId(1570)]
        void WorkbookBeforeClose(Workbook Wb, ref bool Cancel);

        [DispId(1571)]
        void WorkbookBeforeSave(Workbook Wb, bool SaveAsUI, ref bool Cancel);

        [DispId(1572)]
        void WorkbookBeforePrint(Workbook Wb, ref bool Cancel);

        [DispId(1573)]
        void WorkbookNewSheet(Workbook Wb, object Sh);

        [DispId(1574)]
        void WorkbookAddinInstall(Workbook Wb);

        [DispId(1575)]
        void WorkbookAddinUninstall(Workbook Wb);

        [DispId(1554)]
        void WindowResize(Workbook Wb, Window Wn);

        [DispId(1556)]
        void WindowActivate(Workbook Wb, Window Wn);

        [DispId(1557)]
        void WindowDeactivate(Workbook Wb, Window Wn);

        [DispId(1854)]
        void SheetFollowHyperlink(object Sh, Hyperlink Target);

        [DispId(2157)]
        void SheetPivotTableUpdate(object Sh, PivotTable Target);

        [DispId(2160)]
        void WorkbookPivotTableCloseConnection(Workbook Wb, PivotTable Target);

        [DispId(2161)]
        void WorkbookPivotTableOpenConnection(Workbook Wb, PivotTable Target);

        [DispId(2289)]
        void WorkbookSync(Workbook Wb, Microsoft.Office.Core.MsoSyncEventType SyncEventType);

        [DispId(2290)]
        void WorkbookBeforeXmlImport(Workbook Wb, XmlMap Map, string Url, bool IsRefresh, ref bool Cancel);

        [DispId(2291)]
        void WorkbookAfterXmlImport(Workbook Wb, XmlMap Map, bool IsRefresh, XlXmlImportResult Result);

        [DispId(2292)]
        void WorkbookBeforeXmlExport(Workbook Wb, XmlMap Map, string Url, ref bool Cancel);

        [DispId(2293)]
        void WorkbookAfterXmlExport(Workbook Wb, XmlMap Map, string Url, XlXmlExportResult Result);

        [DispId(2611)]
        void WorkbookRowsetComplete(Workbook Wb, string Description, string Sheet, bool Success);

        [DispId(2612)]
        void AfterCalculate();

        [DispId(2895)]
        void SheetPivotTableAfterValueChange(object Sh, PivotTable TargetPivotTable, Range TargetRange);

        [DispId(2896)]
        void SheetPivotTableBeforeAllocateChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd, ref bool Cancel);

        [DispId(2897)]
        void SheetPivotTableBeforeCommitChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd, ref bool Cancel);

        [DispId(2898)]
        void SheetPivotTableBeforeDiscardChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd);

        [DispId(2903)]
        void ProtectedViewWindowOpen(ProtectedViewWindow Pvw);

        [DispId(2905)]
        void ProtectedViewWindowBeforeEdit(ProtectedViewWindow Pvw, ref bool Cancel);

        [DispId(2906)]
        void ProtectedViewWindowBeforeClose(ProtectedViewWindow Pvw, XlProtectedViewCloseReason Reason, ref bool Cancel);

        [DispId(2908)]
        void ProtectedViewWindowResize(ProtectedViewWindow Pvw);

        [DispId(2909)]
        void ProtectedViewWindowActivate(ProtectedViewWindow Pvw);

        [DispId(2910)]
        void ProtectedViewWindowDeactivate(ProtectedViewWindow Pvw);

        [DispId(2911)]
        void WorkbookAfterSave(Workbook Wb, bool Success);

        [DispId(2912)]
        void WorkbookNewChart(Workbook Wb, Chart Ch);
    }
}
