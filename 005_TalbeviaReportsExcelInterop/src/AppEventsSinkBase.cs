/*
 * Receives Excel application events through a COM connection point and forwards eight of them to
 * abstract hooks that a derived class implements. The constructor finds the connection point for
 * the events interface, advises this object and keeps the cookie; Dispose unadvises with that
 * cookie and releases the connection point. Hooked events run their hook through a helper that
 * releases the event's COM arguments after the hook finishes or throws. The other events do no
 * more than release COM arguments at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Logging;
using Application = Microsoft.Office.Interop.Excel.Application;
using Task = System.Threading.Tasks.Task;

namespace Talbevia.Reports.ExcelInterop
{
	/// <summary>
	/// This is intended for 1 instance only, for the whole lifetime of this add-in.
	/// </summary>
	/// <remarks>
	/// The idea is to encapsulate all excel events within this class so that dispose would automatically release them all
	/// </remarks>
	[ComVisible(true)]
	public abstract class AppEventsSinkBase : AppEvents, IDisposable
	{
		/// <remarks>
		/// This can be a bit different depending on the Excel host application version that is
		/// being utilized. Details can be found at http://office.microsoft.com/en-us/excel-help/ms569239.aspx
		/// </remarks>
		protected const string Id = "00024413-0000-0000-C000-000000000046";

		/// <summary>
		/// Not readonly because FindConnectionPoint takes the interface id by ref, and a static
		/// readonly field cannot be passed by ref from an instance constructor; it holds the GUID
		/// parsed from Id.
		/// </summary>
		private static Guid _iid = new Guid(Id);
		private readonly IConnectionPoint _connectionPoint;
		/// <summary>
		/// Cookie returned by Advise and the key Unadvise needs for this registration; a zero value
		/// makes Dispose skip the teardown.
		/// </summary>
		private readonly int _cookie;

		/// <summary>
		/// Task-returning hooks are awaited and void hooks run to completion, and then the COM
		/// objects passed in are released with Marshal.ReleaseComObject, so a hook should not keep
		/// them for later use.
		/// </summary>
		protected abstract Task OnNewWorkbook(Workbook workbook);

		protected abstract void OnSheetActivate(object oSheet);

		protected abstract Task OnWorkbookOpen(Workbook workbook);

		protected abstract void OnWorkbookActivate(Workbook workbook);

		protected abstract void OnWorkbookDeactivate(Workbook workbook);

		protected abstract void OnWorkbookBeforeClose(Workbook workbook);

		protected abstract Task OnWorkbookAfterSave(Workbook workbook, bool isSuccess);

		protected abstract void OnWindowActivate(Workbook workbook, Window oWn);

		/// <summary>
		/// If the container has no connection point for the interface, the call throws and the sink
		/// is never advised.
		/// </summary>
		protected AppEventsSinkBase(IConnectionPointContainer connectionPointContainer)
		{
			connectionPointContainer.FindConnectionPoint(ref _iid, out IConnectionPoint connectionPoint);
			_connectionPoint = connectionPoint;
			// Advise makes Excel call this object's methods by DispId, which is why the class is
			// ComVisible and each event method carries the id of its event.
			_connectionPoint.Advise(this, out int cookie);
			_cookie = cookie;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);

			if (_cookie != 0)
			{
				_connectionPoint.Unadvise(_cookie);
				ComRelease(_connectionPoint);
			}
		}

		/// <summary>
		/// Releases one runtime-callable-wrapper reference. Any exception, such as one for an
		/// argument that is not a COM object, is written to the debug logger instead of being
		/// thrown back into Excel's event call.
		/// </summary>
		protected static void ComRelease(object comObject)
		{
			try
			{
				Marshal.ReleaseComObject(comObject);
			}
			catch (Exception exception)
			{
				Resolve<IDebugLogger>().WriteLine(exception.ToString());
			}
		}

		#region Application Events

		/// <summary>
		/// Excel's call returns at the first await inside the hook. The workbook is released only
		/// when the hook's task finishes, and an exception from that task is raised on the captured
		/// synchronization context after the release.
		/// </summary>
		[DispId(1565)]
		public async void NewWorkbook(Workbook workbook)
		{
			await HandleEventIfPossibleAsync(() => OnNewWorkbook(workbook), workbook);
		}

		/// <summary>
		/// The sheet and range are released straight away; no hook sees them.
		/// </summary>
		[DispId(1558)]
		public void SheetSelectionChange(object oSheet, Range oTarget)
		{
			ComRelease(oSheet);
			ComRelease(oTarget);
		}

		[DispId(1559)]
		public void SheetBeforeDoubleClick(object oSheet, Range oTarget, ref bool Cancel)
		{
			ComRelease(oSheet);
			ComRelease(oTarget);
		}

		[DispId(1560)]
		public void SheetBeforeRightClick(object oSheet, Range oTarget, ref bool Cancel)
		{
			ComRelease(oSheet);
			ComRelease(oTarget);
		}

		/// <summary>
		/// The sheet arrives as object because it may be a worksheet or a chart sheet; the hook
		/// gets it before the release.
		/// </summary>
		[DispId(1561)]
		public void SheetActivate(object oSheet)
		{
			HandleEventIfPossible(() => OnSheetActivate(oSheet), oSheet);
		}

		[DispId(1562)]
		public void SheetDeactivate(object oSheet)
		{
			ComRelease(oSheet);
		}

		[DispId(1563)]
		public void SheetCalculate(object oSheet)
		{
			ComRelease(oSheet);
		}

		[DispId(1564)]
		public void SheetChange(object oSheet, Range target)
		{
			ComRelease(oSheet);
			ComRelease(target);
		}

		[DispId(1567)]
		public async void WorkbookOpen(Workbook workbook)
		{
			await HandleEventIfPossibleAsync(() => OnWorkbookOpen(workbook), workbook);
		}

		[DispId(1568)]
		public void WorkbookActivate(Workbook workbook)
		{
			HandleEventIfPossible(() => OnWorkbookActivate(workbook), workbook);
		}

		[DispId(1569)]
		public void WorkbookDeactivate(Workbook workbook)
		{
			HandleEventIfPossible(() => OnWorkbookDeactivate(workbook), workbook);
		}

		[DispId(1570)]
		public void WorkbookBeforeClose(Workbook workbook, ref bool Cancel)
		{
			// Cancel is not passed to the hook, so the hook cannot stop the close.
			HandleEventIfPossible(() => OnWorkbookBeforeClose(workbook), workbook);
		}

		/// <summary>
		/// This event has no hook: Cancel is left unchanged, and only the workbook is released.
		/// </summary>
		[DispId(1571)]
		public void WorkbookBeforeSave(Workbook workbook, bool SaveUI, ref bool Cancel)
		{
			ComRelease(workbook);
		}

		[DispId(2910)]
		public void ProtectedViewWindowDeactivate(ProtectedViewWindow Pvw)
		{
			ComRelease(Pvw);
		}

		/// <summary>
		/// Success is forwarded so the hook can tell a failed save from a completed one.
		/// </summary>
		[DispId(2911)]
		public async void WorkbookAfterSave(Workbook workbook, bool Success)
		{
			await HandleEventIfPossibleAsync(() => OnWorkbookAfterSave(workbook, Success), workbook);
		}

		[DispId(2912)]
		public void WorkbookNewChart(Workbook Wb, Chart Ch)
		{
			ComRelease(Wb);
			ComRelease(Ch);
		}

		[DispId(1572)]
		public void WorkbookBeforePrint(Workbook workbook, ref bool Cancel)
		{
			ComRelease(workbook);
		}

		[DispId(1573)]
		public void WorkbookNewSheet(Workbook workbook, object oSheet)
		{
			ComRelease(workbook);
			ComRelease(oSheet);
		}

		[DispId(1574)]
		public void WorkbookAddinInstall(Workbook workbook)
		{
			ComRelease(workbook);
		}

		[DispId(1575)]
		public void WorkbookAddinUninstall(Workbook workbook)
		{
			ComRelease(workbook);
		}

		[DispId(1554)]
		public void WindowResize(Workbook workbook, Window oWn)
		{
			ComRelease(workbook);
			ComRelease(oWn);
		}

		/// <summary>
		/// The workbook and the window are both handed to the hook and released together after it
		/// returns.
		/// </summary>
		[DispId(1556)]
		public void WindowActivate(Workbook workbook, Window oWn)
		{
			HandleEventIfPossible(() => OnWindowActivate(workbook, oWn), workbook, oWn);
		}

		[DispId(1557)]
		public void WindowDeactivate(Workbook workbook, Window oWn)
		{
			ComRelease(workbook);
			ComRelease(oWn);
		}

		[DispId(1854)]
		public void SheetFollowHyperlink(object oSheet, Hyperlink oTarget)
		{
			ComRelease(oSheet);
			ComRelease(oTarget);
		}

		[DispId(2157)]
		public void SheetPivotTableUpdate(object oSheet, PivotTable oTarget)
		{
			ComRelease(oSheet);
			ComRelease(oTarget);
		}

		[DispId(2160)]
		public void WorkbookPivotTableCloseConnection(Workbook workbook, PivotTable oTarget)
		{
			ComRelease(workbook);
			ComRelease(oTarget);
		}

		[DispId(2161)]
		public void WorkbookPivotTableOpenConnection(Workbook workbook, PivotTable oTarget)
		{
			ComRelease(workbook);
			ComRelease(oTarget);
		}

		[DispId(2289)]
		public void WorkbookSync(Workbook workbook, Microsoft.Office.Core.MsoSyncEventType SyncType)
		{
			ComRelease(workbook);
		}

		[DispId(2290)]
		public void WorkbookBeforeXmlImport(Workbook workbook, XmlMap oMap, string sUrl, bool IsRefresh, ref bool Cancel)
		{
			ComRelease(workbook);
			ComRelease(oMap);
		}

		[DispId(2291)]
		public void WorkbookAfterXmlImport(Workbook workbook, XmlMap oMap, bool IsRefresh, XlXmlImportResult Result)
		{
			ComRelease(workbook);
			ComRelease(oMap);
		}

		[DispId(2292)]
		public void WorkbookBeforeXmlExport(Workbook workbook, XmlMap oMap, string sUrl, ref bool Cancel)
		{
			ComRelease(workbook);
			ComRelease(oMap);
		}

		[DispId(2293)]
		public void WorkbookAfterXmlExport(Workbook workbook, XmlMap oMap, string sUrl, XlXmlExportResult Result)
		{
			ComRelease(workbook);
			ComRelease(oMap);
		}

		[DispId(2611)]
		public void WorkbookRowsetComplete(Workbook workbook, string sDesciption, string sSheet, bool Success)
		{
			ComRelease(workbook);
		}

		/// <summary>
		/// This event has no arguments, so there is nothing to release.
		/// </summary>
		[DispId(2612)]
		public void AfterCalculate()
		{
		}

		[DispId(2895)]
		public void SheetPivotTableAfterValueChange(object Sh, PivotTable TargetPivotTable, Range TargetRange)
		{
			ComRelease(TargetPivotTable);
			ComRelease(TargetRange);
		}

		[DispId(2896)]
		public void SheetPivotTableBeforeAllocateChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd, ref bool Cancel)
		{
			ComRelease(Sh);
			ComRelease(TargetPivotTable);
		}

		[DispId(2897)]
		public void SheetPivotTableBeforeCommitChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd, ref bool Cancel)
		{
			ComRelease(Sh);
			ComRelease(TargetPivotTable);
		}

		[DispId(2898)]
		public void SheetPivotTableBeforeDiscardChanges(object Sh, PivotTable TargetPivotTable, int ValueChangeStart, int ValueChangeEnd)
		{
			ComRelease(Sh);
			ComRelease(TargetPivotTable);
		}

		[DispId(2903)]
		public void ProtectedViewWindowOpen(ProtectedViewWindow Pvw)
		{
			ComRelease(Pvw);
		}

		[DispId(2905)] public void ProtectedViewWindowBeforeEdit(ProtectedViewWindow Pvw, ref bool Cancel)
		{
			ComRelease(Pvw);
		}

		[DispId(2906)]
		public void ProtectedViewWindowBeforeClose(ProtectedViewWindow Pvw, XlProtectedViewCloseReason Reason, ref bool Cancel)
		{
			ComRelease(Pvw);
		}

		[DispId(2908)]
		public void ProtectedViewWindowResize(ProtectedViewWindow Pvw)
		{
			ComRelease(Pvw);
		}

		[DispId(2909)]
		public void ProtectedViewWindowActivate(ProtectedViewWindow Pvw)
		{
			ComRelease(Pvw);
		}

		#endregion Application Events

		/// <summary>
		/// Resolves services from the global ServiceLocator container and passes any Autofac
		/// parameters through; this is how the static ComRelease reaches the debug logger.
		/// </summary>
		protected static TService Resolve<TService>(params Parameter[] parameters)
		{
			return ServiceLocator.Container.Resolve<TService>(parameters);
		}

		/// <summary>
		/// The finally runs only after the awaited hook completes or faults. An async hook can
		/// therefore use its arguments across awaits, and they are still released on failure.
		/// </summary>
		private static async Task HandleEventIfPossibleAsync(Func<Task> handleEventAsync, params object[] comObjectsToRelease)
		{
			try
			{
				await handleEventAsync();
			}
			finally
			{
				// ComRelease logs its own failures, so one failed release does not skip the
				// remaining objects.
				Array.ForEach(comObjectsToRelease, ComRelease);
			}
		}

		/// <summary>
		/// Synchronous twin of the helper above, with the same release-after-hook order.
		/// </summary>
		private static void HandleEventIfPossible(Action handleEvent, params object[] comObjectsToRelease)
		{
			try
			{
				handleEvent();
			}
			finally
			{
				Array.ForEach(comObjectsToRelease, ComRelease);
			}
		}
	}
}
