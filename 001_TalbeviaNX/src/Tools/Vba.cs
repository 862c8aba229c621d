/*
 * Serves as the object that VBA macros call to drive the add-in. Most public methods map to one
 * VbaCommandName and go through ExecuteCommand, which builds a VbaInteropRequest and sends it
 * through the VbaInteropHandler for the workbook that is active at the moment of the call.
 * Blocking methods pump Windows messages until the response arrives, Excel starts closing, or
 * shutdown begins. Methods ending in Async and Refresh(true) only start the send. Callback methods
 * store a VbaCallback in a local registry and then send a request naming the command, so the other
 * side knows a callback now exists.
 */
namespace Talbevia.NX.Tools
{
    using System;
    using System.Collections;
    using System.Collections.Immutable;
    using System.Reactive;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Autofac;
    using Microsoft.Office.Interop.Excel;
    using Reports.Core;
    using Reports.Core.Properties;
    using Reports.Core.Shutdown;
    using Reports.Core.Util;
    using Reports.ExcelInterop;
    using Reports.ExcelInterop.VbaCallbacks;
    using VbaInterop;
    using VbaInterop.Callbacks;
    using Application = System.Windows.Forms.Application;
    using Range = Microsoft.Office.Interop.Excel.Range;

    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("B83A7B5F-FC79-37C3-864B-9CD3166054D0")]
    public partial class Vba
    {
        /// <summary>
        /// Placed into the exception message thrown when AsyncCalculations is set to false.
        /// </summary>
        private const string _helpArticleVbaRefreshComplete = "docs.example/help/vba-refresh-complete";
        /// <summary>
        /// Lazy defers resolving from the container until the first call that needs it, not when
        /// the COM object is created.
        /// </summary>
        private readonly Lazy<IGetActiveWorkbookName> _getActiveWorkbookName =
            new Lazy<IGetActiveWorkbookName>(() => ServiceLocator.Container.Resolve<IGetActiveWorkbookName>());

        /// <summary>
        /// Each call to GetInteropHandler asks this backend for a handler scoped to the active
        /// workbook's name.
        /// </summary>
        private readonly Lazy<Talbevia.NX.Interop.IPerWorkbookInteropBackend> _perWorkbookInteropBackend =
            new Lazy<Talbevia.NX.Interop.IPerWorkbookInteropBackend>(() => ServiceLocator.Container.Resolve<Talbevia.NX.Interop.IPerWorkbookInteropBackend>());

        private Talbevia.NX.Interop.IPerWorkbookInteropBackend PerWorkbookInteropBackend => _perWorkbookInteropBackend.Value;

        private IGetActiveWorkbookName GetActiveWorkbookName => _getActiveWorkbookName.Value;

        /// <summary>
        /// Legacy property for VBA refresh and it always returns true. We unofficially keep this property for the sake
        /// of backward compatibility. Users don't need to care about this property in VBA. However, for COM components,
        /// they need to handle both sync and async calculations. In the sync flow, the call would block until refresh
        /// operation is completed. In the async flow, the call would return immediately, and the refresh operation would
        /// be completed in the background. The property value should be in sync with the VBA property. It should always
        /// return true, and when it is set to false, an exception should be thrown.
        /// </summary>
        public bool AsyncCalculations
        {
            get => true;
            set
            {
                // Setting true does nothing. Setting false throws, and the message names
                // AddRefreshCompleteCallback as the way to react when a refresh finishes.
                if (value) return;

                throw new InvalidOperationException(StringExtensions.Format(
                    Resources.SynchronousCalculationsAreNotSupportedWithTalbeviaNxUseP0MethodP1,
                    nameof(AddRefreshCompleteCallback),
                    _helpArticleVbaRefreshComplete));
            }
        }

        /// <summary>
        /// Blocks the VBA caller until a response comes back. The range is sent as a fully
        /// qualified A1 address string, not as a COM object.
        /// </summary>
        public void HideZeroRows(Range range) =>
            ExecuteCommand(VbaCommandName.HideZeroRows, InteropRequestMode.WaitForNxResponse, GetFullyQualifiedA1Address(range));

        public void HideZeroColumns(Range range) =>
            ExecuteCommand(VbaCommandName.HideZeroColumns, InteropRequestMode.WaitForNxResponse, GetFullyQualifiedA1Address(range));

        public void AddToAutoHideUnhideRows(Range range) =>
            ExecuteCommand(VbaCommandName.AddToAutoHideUnhideRows, InteropRequestMode.WaitForNxResponse, GetFullyQualifiedA1Address(range));

        public void AddToAutoHideUnhideColumns(Range range) =>
            ExecuteCommand(VbaCommandName.AddToAutoHideUnhideColumns, InteropRequestMode.WaitForNxResponse, GetFullyQualifiedA1Address(range));

        public void ProcessAllAutoHideRanges() =>
            ExecuteCommand(VbaCommandName.ProcessAllAutoHideRanges, InteropRequestMode.WaitForNxResponse);

        /// <summary>
        /// Only the worksheet's name is sent, so the target is found by name in the active
        /// workbook's context.
        /// </summary>
        public void ForgetAutoHideRangesOnWorksheet(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.ForgetAutoHideRangesOnWorksheet, InteropRequestMode.WaitForNxResponse,
                worksheet.Name);

        public void UnhideAll() =>
            ExecuteCommand(VbaCommandName.UnhideAll, InteropRequestMode.WaitForNxResponse);

        /// <summary>
        /// With the default false the call blocks until a response arrives; with true it returns
        /// once the send has started.
        /// </summary>
        public void Refresh(bool asyncRefresh = false) =>
            ExecuteCommand(VbaCommandName.Refresh, asyncRefresh
                ? InteropRequestMode.FireAndForget
                : InteropRequestMode.WaitForNxResponse);

        public void RefreshFull(bool asyncRefresh = false) =>
            ExecuteCommand(VbaCommandName.RefreshFull, asyncRefresh
                ? InteropRequestMode.FireAndForget
                : InteropRequestMode.WaitForNxResponse);

        /// <summary>
        /// Always sent in waiting mode because the caller needs the value the response carries.
        /// </summary>
        public int ActiveFunctionsCount()
        {
            var interopTask = GetInteropHandler().SendRequestAndGetResponseAsync(new VbaInteropRequest
            {
                Command = VbaCommandName.ActiveFunctionsCount,
            });

            WaitForInteropTask(interopTask);
            // WaitForInteropTask also returns when Excel is closing or the app is shutting down;
            // an unfinished task then gives 0.
            if (!interopTask.IsCompleted) return 0;

            var activeFunctionsCountAsString = interopTask.Result.Result;
            // A null result text also gives 0.
            return activeFunctionsCountAsString?.ParseAsInt() ?? 0;
        }

        public void CopyWorkbookWithoutFormulas(string targetPath) =>
            ExecuteCommand(VbaCommandName.CopyWorkbookWithoutFormulas, InteropRequestMode.WaitForNxResponse, targetPath);

        public void WritebackCurrentWorksheet() =>
            ExecuteCommand(VbaCommandName.WritebackCurrentWorksheet, InteropRequestMode.WaitForNxResponse);

        public void WritebackWorksheet(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.WritebackWorksheet, InteropRequestMode.WaitForNxResponse, worksheet.Name);

        public void RunDistributionList(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.RunDistributionList, InteropRequestMode.WaitForNxResponse, worksheet.Name);

        public ArrayList GetGLDrilldownSummary(Range cell) =>
            throw new NotImplementedException(Resources.OperationNotYetSupported);

        /// <summary>
        /// Same command as HideZeroRows, but ExecuteCommand returns without waiting and the request
        /// does not ask for a completion signal.
        /// </summary>
        public void HideZeroRowsAsync(Range range) =>
            ExecuteCommand(VbaCommandName.HideZeroRows, InteropRequestMode.FireAndForget,
                GetFullyQualifiedA1Address(range));

        public void HideZeroColumnsAsync(Range range) =>
            ExecuteCommand(VbaCommandName.HideZeroColumns, InteropRequestMode.FireAndForget,
                GetFullyQualifiedA1Address(range));

        public void AddToAutoHideUnhideRowsAsync(Range range) =>
            ExecuteCommand(VbaCommandName.AddToAutoHideUnhideRows, InteropRequestMode.FireAndForget,
                GetFullyQualifiedA1Address(range));

        public void AddToAutoHideUnhideColumnsAsync(Range range) =>
            ExecuteCommand(VbaCommandName.AddToAutoHideUnhideColumns, InteropRequestMode.FireAndForget,
                GetFullyQualifiedA1Address(range));

        public void ProcessAllAutoHideRangesAsync() =>
            ExecuteCommand(VbaCommandName.ProcessAllAutoHideRanges, InteropRequestMode.FireAndForget);

        public void ForgetAutoHideRangesOnWorksheetAsync(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.ForgetAutoHideRangesOnWorksheet, InteropRequestMode.FireAndForget,
                worksheet.Name);

        public void UnhideAllAsync() =>
            ExecuteCommand(VbaCommandName.UnhideAll, InteropRequestMode.FireAndForget);

        public void CopyWorkbookWithoutFormulasAsync(string targetPath) =>
            ExecuteCommand(VbaCommandName.CopyWorkbookWithoutFormulas, InteropRequestMode.FireAndForget, targetPath);

        public void WritebackCurrentWorksheetAsync() =>
            ExecuteCommand(VbaCommandName.WritebackCurrentWorksheet, InteropRequestMode.FireAndForget);

        public void WritebackWorksheetAsync(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.WritebackWorksheet, InteropRequestMode.FireAndForget, worksheet.Name);

        public void RunDistributionListAsync(Worksheet worksheet) =>
            ExecuteCommand(VbaCommandName.RunDistributionList, InteropRequestMode.FireAndForget, worksheet.Name);

        /// <summary>
        /// The callback is identified by workbook name, macro name and argument values. The
        /// registry entry is added before the request is sent, so it is already in place when a
        /// refresh-complete notice comes back.
        /// </summary>
        public void AddRefreshCompleteCallback(Workbook workbook, string macroName, ref object[] arguments)
        {
            var callback = new VbaCallback(workbook.Name, macroName, arguments.ToImmutableArray());
            ServiceLocator.Container.Resolve<IRegisterVbaRefreshCompleteCallback>().OnRefreshCompleteCallbacks.Add(callback);
            // Only the command travels in this request; the macro and arguments stay in the local
            // registry.
            SendRequestToNxAsync(VbaCommandName.AddRefreshCompleteCallback, InteropRequestMode.FireAndForget);
        }

        public void RemoveRefreshCompleteCallback(Workbook workbook, string macroName, ref object[] arguments)
        {
            var callback = new VbaCallback(workbook.Name, macroName, arguments.ToImmutableArray());
            // Removal depends on a newly built VbaCallback matching the stored one for the
            // registry's comparison.
            ServiceLocator.Container.Resolve<IRegisterVbaRefreshCompleteCallback>().OnRefreshCompleteCallbacks.Remove(callback);
            SendRequestToNxAsync(VbaCommandName.RemoveRefreshCompleteCallback, InteropRequestMode.FireAndForget);
        }

        /// <summary>
        /// Callbacks are stored per operation in VbaOperationCompleteCallbackService, which runs
        /// them when VbaCallbackRequestListener reports that operation as finished.
        /// </summary>
        public void AddOperationCompleteCallback(Workbook workbook, VbaCommandName operationName, string macroName, ref object[] arguments)
        {
            var callback = new VbaCallback(workbook.Name, macroName, arguments.ToImmutableArray());
            ServiceLocator.Container.Resolve<IVbaOperationCompleteCallbackRegistry>().Add(operationName, callback);

            var request = new VbaInteropRequest
            {
                Command = VbaCommandName.AddOperationCompleteCallback,
                OperationName = operationName,
            };

            // The returned task is not awaited, so this method returns before the send completes.
            GetInteropHandler().SendRequestAsync(request);
        }

        public void RemoveOperationCompleteCallback(Workbook workbook, VbaCommandName operationName, string macroName, ref object[] arguments)
        {
            var callback = new VbaCallback(workbook.Name, macroName, arguments.ToImmutableArray());
            // Removing from an operation that was never registered does nothing.
            ServiceLocator.Container.Resolve<IVbaOperationCompleteCallbackRegistry>().Remove(operationName, callback);

            var request = new VbaInteropRequest
            {
                Command = VbaCommandName.RemoveOperationCompleteCallback,
                OperationName = operationName,
            };

            GetInteropHandler().SendRequestAsync(request);
        }

        /// <summary>
        /// sheetNameOrRangeAddress holds a worksheet name, a range address, a target path, or null
        /// for commands that need none.
        /// </summary>
        private void ExecuteCommand(VbaCommandName command, InteropRequestMode mode,
            string sheetNameOrRangeAddress = null)
        {
            var interopTask = SendRequestToNxAsync(command, mode, sheetNameOrRangeAddress);
            // In fire-and-forget mode the task is dropped, and its outcome is not observed here.
            if (mode is InteropRequestMode.WaitForNxResponse)
            {
                WaitForInteropTask(interopTask);
            }
        }

        /// <summary>
        /// Waits on the calling thread, not with await, because VBA calls are synchronous. DoEvents
        /// keeps Excel handling messages while the loop spins.
        /// </summary>
        private void WaitForInteropTask(Task interopTask)
        {
            // Disposed when the wait ends. It lets the loop stop once Excel begins closing, so a
            // response that will never arrive cannot hold the thread.
            using var closeWatcher = new ExcelCloseCommandWatcher();

            // allow VBA thread to wait for the interop task to complete
            while (!interopTask.IsCompleted && !ShutdownIndicator.IsShuttingDown && !closeWatcher.IsClosing)
            {
                // Without this pump, the calling thread would spin without processing Excel's
                // message queue.
                Application.DoEvents();
            }
        }

        private Task SendRequestToNxAsync(VbaCommandName command, InteropRequestMode mode,
            string sheetNameOrRangeAddress = null)
        {
            // ShouldSignalUponCompletion is true only in waiting mode, which tells the other side
            // a response is expected.
            var request = new VbaInteropRequest
            {
                Command = command,
                ShouldSignalUponCompletion = mode == InteropRequestMode.WaitForNxResponse,
                SheetNameOrRangeAddress = sheetNameOrRangeAddress,
            };

            // Waiting mode sends and then reads one VbaInteropResponse. Fire-and-forget mode only
            // sends.
            return mode == InteropRequestMode.WaitForNxResponse
                ? GetInteropHandler().SendRequestAndGetResponseAsync(request)
                : GetInteropHandler().SendRequestAsync(request);
        }

        /// <summary>
        /// Resolved again on every call, so a command goes to whichever workbook is active then,
        /// not to the workbook passed in a callback method.
        /// </summary>
        private IVbaInteropHandler GetInteropHandler() =>
            PerWorkbookInteropBackend.ResolveWorkbookScoped<IVbaInteropHandler>(GetActiveWorkbookName.ActiveWorkbookName);

        /// <summary>
        /// Decides whether the VBA call blocks for a response or returns once the send has started.
        /// </summary>
        private enum InteropRequestMode
        {
            WaitForNxResponse,
            FireAndForget
        }
    }
}
