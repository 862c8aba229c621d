using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Window = Microsoft.Office.Interop.Excel.Window;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports add-in's handlers of Excel's application events: a workbook that opens gets its
    /// connections and options loaded, and the ribbon follows the active workbook and sheet.
    /// </summary>
    [ComVisible(true)]
    [Guid("00024413-0000-0000-C000-000000000046")]
    public sealed class AppEventsSink(
        IConnectionPointContainer connectionPointContainer) : AppEventsSinkBase(connectionPointContainer)
    {
        protected override Task OnNewWorkbook(Workbook workbook)
        {
            HandleWorkbookActivate(workbook);
            return Task.CompletedTask;
        }

        protected override void OnSheetActivate(object oSheet) => SafeInvalidateRibbon();

        protected override Task OnWorkbookOpen(Workbook workbook)
        {
            if (!WorkbookHelper.IsPersonalMacrosWorkbook(workbook))
            {
                HandleWorkbookOpen(workbook);
            }

            return Task.CompletedTask;
        }

        protected override void OnWorkbookActivate(Workbook workbook) => HandleWorkbookActivate(workbook);

        protected override void OnWorkbookDeactivate(Workbook workbook) => SafeInvalidateRibbon();

        protected override void OnWorkbookBeforeClose(Workbook workbook)
        {
        }

        protected override Task OnWorkbookAfterSave(Workbook workbook, bool isSuccess) => Task.CompletedTask;

        protected override void OnWindowActivate(Workbook workbook, Window oWn) =>
            Attempt(() => Resolve<ISetActiveWindowHandle>().ActiveWindowHandle = new IntPtr(((dynamic)oWn).hWnd));

        /// <summary>
        /// A workbook's connections are loaded only while the add-in loads them automatically
        /// (copying a workbook switches it off); its options are loaded always.
        /// </summary>
        public static void HandleWorkbookOpen(Workbook workbook) => Attempt(() =>
        {
            var connectionsManager = Resolve<IWorkbookConnectionsManager>();
            if (connectionsManager.LoadConnectionsAutomatically)
            {
                connectionsManager.LoadConnectionsFromWorkbook(workbook);
            }

            Resolve<IWorkbookOptionsManager>().LoadOptionsFromWorkbook(workbook);
            HandleWorkbookActivate(workbook);
        });

        public static void HandleWorkbookActivate(Workbook workbook)
        {
            Attempt(() => Resolve<ISetActiveWorkbookName>().ActiveWorkbookName = workbook.Name);
            SafeInvalidateRibbon();
        }

        static void SafeInvalidateRibbon() => Attempt(() => Resolve<IInvalidateRibbon>().InvalidateRibbon());

        /// <summary>
        /// Errors are reported rather than rethrown, so no event handler throws back into Excel.
        /// </summary>
        static void Attempt(Action worker)
        {
            try
            {
                worker();
            }
            catch (Exception ex)
            {
                Resolve<IMessageBoxErrorHandler>().HandleIfNeeded(ex);
            }
        }
    }
}
