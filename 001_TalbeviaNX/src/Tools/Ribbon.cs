/*
 * Excel-DNA ribbon exposed to COM that Excel calls back for labels, icons and enabled states,
 * resolving its services lazily from the global ServiceLocator container. OnLoad stores the ribbon
 * UI in a static property so other code can invalidate it. Attempt and AttemptAsync wrap an action
 * so it runs after an Escape keystroke and any exception goes to the message-box handler; the
 * async form runs through a per-operation ExecuteLeadingBehavior. On Excel shutdown it cancels
 * pending work, releases the Excel COM object, disposes and clears the container, and stops the
 * dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration.CustomUI;
using Microsoft.ApplicationInsights;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ExcelUi;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.NX.Tools
{
    [ComVisible(true)]
    [ProgId("Talbevia.NX.Ribbon")]
    [Guid("00D17F8D-F6C2-42FA-A9F0-173E7CDD8F82")]
    public class Ribbon : ExcelRibbon
    {
        /// <summary>
        /// Each Lazy resolves on first Value access, so ServiceLocator.Container must already be
        /// set by the time a callback first touches it.
        /// </summary>
        private readonly Lazy<IMessageBoxErrorHandler>
            _messageBoxErrorHandler = CreateLazy<IMessageBoxErrorHandler>();

        private readonly Lazy<IRibbonIconProvider>
            _ribbonIconProvider = CreateLazy<IRibbonIconProvider>();

        private readonly Lazy<IGetExcelApplication>
            _getExcelApplication = CreateLazy<IGetExcelApplication>();

        private readonly Lazy<ITrackImportantAction>
            _trackButtonClick = CreateLazy<ITrackImportantAction>();

        private readonly Lazy<IShutdownCancellationManager>
            _globalShutdownCancellationManager = CreateLazy<IShutdownCancellationManager>();
        
        /// <summary>
        /// Holds one behavior per operation name, so repeated runs of the same operation share its
        /// state.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExecuteLeadingBehavior> _behaviorsByOperation
            = new ConcurrentDictionary<string, ExecuteLeadingBehavior>();

        private static Lazy<TService> CreateLazy<TService>() => new Lazy<TService>(Resolve<TService>);

        public static IRibbonUI Instance { get; private set; }
        
        private ExecuteLeadingBehavior GetExecuteLeadingBehavior(string operationName)
        {
            // A new ExecuteLeadingBehavior is built on every call, but only the first one stored
            // for a name is ever returned.
            return _behaviorsByOperation.GetOrAdd(operationName, new ExecuteLeadingBehavior());
        }

        public void OnLoad(IRibbonUI ribbon)
        {
            Instance = ribbon;
        }


        /// <summary>
        /// Order matters: work is cancelled first, then the Excel object is released while the
        /// container can still resolve it if it was never created, and only then is the container
        /// disposed and cleared, after which Resolve fails.
        /// </summary>
        public override void OnBeginShutdown(ref Array custom)
        {
            _globalShutdownCancellationManager.Value.Cancel();
            base.OnBeginShutdown(ref custom);
            Marshal.FinalReleaseComObject(_getExcelApplication.Value.Application);

            if (ServiceLocator.Container != null)
            {
                ServiceLocator.Container.DisposeAsync().AsTask().GetAwaiter().GetResult();
                ServiceLocator.Container = null;
            }

            // Stops the dispatcher of the thread running this shutdown callback.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();

            // Forces collection and waits for finalizers so remaining COM wrappers can release
            // their Excel references before Excel exits.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public string GetRibbonName(IRibbonControl e)
        {
            return "Talbevia NX Distribution";
        }

        public string GetLocalizedLabelWithoutOrdinal(IRibbonControl control)
        {
            // Drops the last character of the id, so "Refresh1" looks up "RibbonLabelRefresh". An
            // empty id makes Substring throw.
            return ResourceManagerHelper.GetResource(
                Resources.ResourceManager,
                $"RibbonLabel{control.Id.Substring(0, control.Id.Length - 1)}");
        }

        public string GetLocalizedLabel(IRibbonControl control)
        {
            return ResourceManagerHelper.GetResource(Resources.ResourceManager, $"RibbonLabel{control.Id}");
        }

        /// <summary>
        /// Excel calls this again only after the ribbon is invalidated, so the value reflects the
        /// workbook state at that moment.
        /// </summary>
        public bool GetEnabledWorkbookOpen(IRibbonControl e) =>
            _getExcelApplication.Value.Application.ActiveWorkbook != null;

        /// <summary>
        /// Because &amp;&amp; short-circuits, a missing Tag throws only when a workbook and sheet
        /// are both active.
        /// </summary>
        public bool GetEnabledWorkbookOpenAndTemplateSheetSelected(IRibbonControl control) =>
            _getExcelApplication.Value.Application.ActiveWorkbook != null
            && _getExcelApplication.Value.Application.ActiveSheet != null
            && (string.IsNullOrEmpty(control.Tag)
                ? throw new RibbonControlTagIsNotSetException()
                : Resolve<IIsSheetForTemplateType>()
                    .IsSheetForTemplateType(_getExcelApplication.Value.Application.ActiveSheet, control.Tag));

        public Bitmap GetImage(IRibbonControl control) => _ribbonIconProvider.Value.GetIcon(control.Id);

        private void Attempt(Action action)
        {
            try
            {
                // SendWait sends an Escape keystroke to the active application and waits until it
                // is processed before the action runs.
                System.Windows.Forms.SendKeys.SendWait("{ESC}");
                action();
            }
            catch (Exception e)
            {
                // Exceptions are handed to the message-box handler and never propagate back to
                // Excel's ribbon callback.
                _messageBoxErrorHandler.Value.HandleIfNeeded(e);
            }
        }

        private async Task AttemptAsync(string operationName, Func<Task> action)
        {
            // Whether the action actually runs is decided by the ExecuteLeadingBehavior registered
            // for operationName.
            await GetExecuteLeadingBehavior(operationName).ExecuteIfNeeded(async () =>
            {
                try
                {
                    System.Windows.Forms.SendKeys.SendWait("{ESC}");
                    await action();
                }
                catch (Exception e)
                {
                    _messageBoxErrorHandler.Value.HandleIfNeeded(e);
                }
            });
        }

        /// <summary>
        /// Resolves the observable on every read and returns its current value.
        /// </summary>
        private static bool IsCalculationInProgress => Resolve<IIsCalculationInProgressObservable>().CurrentIsCalculationInProgress;

        private static void ThrowIfCalculationInProgress()
        {
            if (IsCalculationInProgress)
            {
                throw new CalculationsInProgressException();
            }
        }

        /// <summary>
        /// Fails once OnBeginShutdown has set Container to null.
        /// </summary>
        private static TService Resolve<TService>() => ServiceLocator.Container.Resolve<TService>();
    }
}
