/*
 * Reacts to Excel application events by keeping the active workbook and window known to other
 * services, refreshing the ribbon, and starting or stopping a per-workbook backend. A workbook is
 * identified by a GUID stored in the comment of a hidden workbook name. A static map from that
 * GUID to the last seen name lets a renamed workbook shut down its old-name backend and socket
 * before starting under the new name. Handler failures go to AddIn.ReportError instead of
 * propagating into Excel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;

using Talbevia.NX.Interop;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

using Window = Microsoft.Office.Interop.Excel.Window;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.NX.Tools
{
	/// <summary>
	/// Exposed to COM so that Excel can deliver events to it. The connection point container is
	/// handed to the base class.
	/// </summary>
	[ComVisible(true)]
	[Guid("00024413-0000-0000-C000-000000000046")]
	public sealed class AppEventsSink(
		IConnectionPointContainer connectionPointContainer) : AppEventsSinkBase(connectionPointContainer)
	{
		/// <summary>
		/// Static, so every sink instance shares the mapping. It holds at most one name per
		/// workbook id.
		/// </summary>
		static readonly ConcurrentDictionary<string, string> _workbookNameById = new();

		/// <summary>
		/// Ids of workbooks that raised BeforeClose. Each entry is consumed by the next AfterSave
		/// for that workbook.
		/// </summary>
		readonly HashSet<string> _closingWorkbookIds = new();

		protected override async Task OnNewWorkbook(Workbook workbook) =>
			await HandleNewOrExistingWorkbookOpened(workbook.Name);

		protected override void OnSheetActivate(object oSheet) => SafeInvalidateRibbon();

		protected override async Task OnWorkbookOpen(Workbook workbook)
		{
			if (!WorkbookHelper.IsPersonalMacrosWorkbook(workbook))
			{
				await HandleWorkbookOpenAsync(workbook.Name);
			}
		}

		protected override void OnWorkbookActivate(Workbook workbook) => HandleWorkbookActivate(workbook);

		protected override void OnWorkbookDeactivate(Workbook workbook) => SafeInvalidateRibbon();

		/// <summary>
		/// The workbook is marked first so that an AfterSave raised during the close sequence is
		/// skipped. Telemetry is flushed last.
		/// </summary>
		protected override void OnWorkbookBeforeClose(Workbook workbook)
		{
			MarkWorkbookForClosing(workbook);
			HandleWorkbookClose(workbook.Name);
			AppEventsSinkBase.Resolve<ITelemetry>().Instance.Flush();
		}

		protected override async Task OnWorkbookAfterSave(Workbook workbook, bool isSuccess)
		{
			if (!isSuccess || ShouldSkipAfterSaveActions(workbook))
			{
				return;
			}

			// Reruns the open handling under the current name, so a Save As rename moves the
			// backend to the new name. That handling sets the active workbook name to this
			// workbook, so the actual active workbook is read back afterwards.
			await HandleNewOrExistingWorkbookOpened(workbook.Name);

			await AppEventsSinkBase.Resolve<ISwitchToMacroContext>().YieldAsync();

			var activeWorkbook = AppEventsSinkBase.Resolve<IGetActiveWorkbook>().FindActiveWorkbook();

			if (activeWorkbook is not null)
			{
				SetActiveWorkbookName(activeWorkbook);
				ComRelease(activeWorkbook);
			}
		}

		protected override void OnWindowActivate(Workbook workbook, Window oWn) => HandleWindowActivate(oWn);

		public static void HandleWindowActivate(Window window) =>
			AppEventsSinkBase.Resolve<ISetActiveWindowHandle>().ActiveWindowHandle = new IntPtr(((dynamic)window).hWnd);

		public static void HandleWorkbookActivate(Workbook workbook)
		{
			SetActiveWorkbookName(workbook);
			SafeInvalidateRibbon();
		}

		public static async Task HandleWorkbookOpenAsync(string workbookName)
		{
			// The scope lives until the method ends, so it covers both the open handling and the
			// startup distribution run.
			await using var scope = await AppEventsSinkBase.Resolve<
				IExcelScopeFactory<INoExcelAlertsWhenScheduledDistributionScope>>().CreateAsync();

			await HandleNewOrExistingWorkbookOpened(workbookName);

			await AppEventsSinkBase.Resolve<IRunDistributionListOnStartupIfNeeded>().RunAsync();
		}

		static void HandleWorkbookClose(string workbookName)
		{
			var backend = AppEventsSinkBase.Resolve<IPerWorkbookInteropBackend>();
			backend.StopIfNeeded(workbookName);
		}

		static async Task HandleNewOrExistingWorkbookOpened(string workbookName)
		{
			AppEventsSinkBase.Resolve<ISetActiveWorkbookName>().ActiveWorkbookName = workbookName;

			var workbook = AppEventsSinkBase.Resolve<IFindWorkbook>().FindByName(workbookName);

			if (workbook is null)
			{
				return;
			}

			await AttemptAsync(async () =>
			{
				var backend = AppEventsSinkBase.Resolve<IPerWorkbookInteropBackend>();

				var workbookId = GetOrAddWorkbookId(workbook);

				// Example: a workbook with id g and entry g → Book1.xlsx is saved as Report.xlsx.
				// The Book1.xlsx backend and socket are stopped and the entry is removed, then g →
				// Report.xlsx is added and that backend started. If the map already holds the same
				// name, TryAdd leaves it as is.
				if (
					_workbookNameById.TryGetValue(workbookId, out var previousWorkbookName) &&
					previousWorkbookName != workbookName
				)
				{
					// Stops the previousWorkbookName backend
					backend.StopIfNeeded(previousWorkbookName);

					await AppEventsSinkBase.Resolve<IEmbeddedWebSocketServer>()
						.CloseWorkbookSocketAsync(previousWorkbookName);

					_workbookNameById.TryRemove(workbookId, out _);
				}

				await AppEventsSinkBase.Resolve<ISwitchToMacroContext>().YieldAsync();

				_workbookNameById.TryAdd(workbookId, workbookName);

				backend.StartIfNeeded(workbookName);

				var scheduledDistributionSettings = AppEventsSinkBase.Resolve<IScheduledDistributionSettings>();

				// During a scheduled distribution run with windows hidden, Excel is minimized.
				if (scheduledDistributionSettings.IsDistributionScheduledForRun && !scheduledDistributionSettings.ShouldDisplayExcelWindows)
				{
					workbook.Application.WindowState = XlWindowState.xlMinimized;
					ComRelease(workbook);
				}

				await AppEventsSinkBase.Resolve<ISwitchToMacroContext>().YieldAsync();

				SafeInvalidateRibbon();
			});
		}

		static string GetOrAddWorkbookId(Workbook workbook)
		{
			var workbookId = FindWorkbookId(workbook);

			// On first sight of a workbook, a hidden name referring to =0 is added and a fresh
			// GUID is kept in its comment. Once the workbook is saved, the id stays with the file.
			if (string.IsNullOrEmpty(workbookId))
			{
				var name = workbook.Names.Add(
					"TalbeviaWorkbookId", "=0", false
				);

				workbookId = Guid.NewGuid().ToString();

				name.Comment = workbookId;
			}

			return workbookId;
		}

		void MarkWorkbookForClosing(Workbook workbook)
		{
			// When Excel session is closed (ALT+F4 or right click on Taskbar icon and "Close Window"), it
			// will call AfterSave on all open Workbooks even when no changes are performed.
			// To work around this, we remember this Workbook as "closing" based on BeforeClose
			var workbookId = GetOrAddWorkbookId(workbook);

			_closingWorkbookIds.Add(workbookId);
		}

		bool ShouldSkipAfterSaveActions(Workbook workbook)
		{
			var workbookId = FindWorkbookId(workbook);

			// Remove returns true only when the id was marked, so one BeforeClose suppresses
			// exactly one AfterSave. A workbook with no id yields an empty string, which is never
			// marked.
			return _closingWorkbookIds.Remove(workbookId);
		}

		static string FindWorkbookId(Workbook workbook)
		{
			var nameProvider = AppEventsSinkBase.Resolve<IFindName>();

			var nameElement = nameProvider.FindSingleWorkbookScoped(workbook, "TalbeviaWorkbookId");

			return nameElement?.Comment ?? string.Empty;
		}

		static void SafeInvalidateRibbon() => Attempt(() => AppEventsSinkBase.Resolve<IInvalidateRibbon>().InvalidateRibbon());

		static void Attempt(Action worker)
		{
			try
			{
				worker();
			}
			catch (Exception ex)
			{
				AddIn.ReportError(ex);
			}
		}

		static async Task AttemptAsync(Func<Task> worker)
		{
			try
			{
				await worker();
			}
			catch (Exception ex)
			{
				AddIn.ReportError(ex);
			}
		}

		static void SetActiveWorkbookName(Workbook activeWorkbook) =>
			AppEventsSinkBase.Resolve<ISetActiveWorkbookName>().ActiveWorkbookName = activeWorkbook.Name;
	}
}
