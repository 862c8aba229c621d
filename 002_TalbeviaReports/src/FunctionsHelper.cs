using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.Tracking;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports
{
    /// <summary>
    /// Runs the worksheet functions: the static members serve the functions themselves, the
    /// instance serves the container's IFunctionRunner with the same behaviour.
    /// </summary>
    public class FunctionsHelper : IFunctionRunner
    {
        /// <summary>
        /// When false, connected functions compute before returning instead of running off
        /// Excel's thread, so a macro's refresh ends with final values. Shared by all callers.
        /// </summary>
        public static bool AsyncCalculations { get; set; } = true;

        bool IFunctionRunner.AreAsyncCalculationsEnabled
        {
            get => AsyncCalculations;
            set => AsyncCalculations = value;
        }

        object IFunctionRunner.Run<TResult>(string connectionName, Func<IFunctionComputationContext, Task<TResult>> function, object[] callerParameters, string callerFunctionName, bool skipFunctionResultCache) =>
            Run(connectionName, function, callerParameters, callerFunctionName, skipFunctionResultCache);

        TResult IFunctionRunner.Run<TResult>(Func<IFunctionComputationContext, TResult> function, string callerFunctionName) =>
            function(CreateConnectionlessContext(callerFunctionName));

        /// <summary>
        /// Runs a connected function for the connection named in the caller's workbook. The
        /// arguments identify the call: the same function with the same arguments on the same
        /// connection gets the cached result. The function's name is taken from the calling
        /// worksheet function.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object RunAsTask<TResult>(string connectionName, Func<IFunctionComputationContext, Task<TResult>> computation, params object[] arguments) =>
            Run(connectionName, computation, arguments, GetCallingFunctionName(), skipFunctionResultCache: false);

        public static object RunAsTask<TResult>(string connectionName, Func<IFunctionComputationContext, Task<TResult>> computation, object[] arguments, string callerFunctionName) =>
            Run(connectionName, computation, arguments, callerFunctionName, skipFunctionResultCache: false);

        /// <summary>
        /// Runs a function that needs no connection at once, on Excel's thread, without caching;
        /// an exception reaches Excel-DNA. An array result is resized as a connected function's is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult RunSynchronousConnectionless<TResult>(Func<IFunctionComputationContext, TResult> computation)
        {
            var context = CreateConnectionlessContext(GetCallingFunctionName());
            var result = computation(context);
            if (result is object[,] array && context.ExcelReference != null)
                Common.Container.Resolve<IArrayResizer>().QueueResizeJob(array, context.ExcelReference, context.CallerFunctionName, context.CellAddressR1C1);

            return result;
        }

        private static object Run<TResult>(string connectionName, Func<IFunctionComputationContext, Task<TResult>> computation, object[] arguments, string callerFunctionName, bool skipFunctionResultCache)
        {
            var convertException = Common.Container.Resolve<IConvertFunctionExceptionToResult>();
            try
            {
                var caller = GetCaller();
                var workbookName = caller == null ? null : GetWorkbookName(caller);
                var connection = (workbookName == null ? null : Common.Container.Resolve<IFindConnection>().FindByName(workbookName, connectionName))
                                 ?? throw new TalbeviaException(Resources.ConnectionNotFoundInWorkbook.Format(connectionName)) { ShouldOfferStackTraceDetails = false };
                var context = new FunctionComputationContext(caller, callerFunctionName, (string)XlCall.Excel(XlCall.xlfReftext, caller, false), workbookName, connection,
                    Common.Container.Resolve<IGetWorkbookOptions>().GetWorkbookOptions(workbookName));

                // While a drilldown collects, the cell computes now and afresh, so what it reads is
                // collected, tagged with its connection and options.
                var drilldownDataCollector = Common.Container.Resolve<IDrilldownDataCollector>();
                var isDrilldown = drilldownDataCollector.IsActive;
                if (isDrilldown)
                {
                    drilldownDataCollector.CurrentConnection = connection;
                    drilldownDataCollector.CurrentOptions = context.WorkbookOptions;
                }

                var resultCache = Common.GetConnectionScope(connection).FunctionResultCache;
                var callInfo = new FunctionCallInfo(callerFunctionName, arguments);
                object result;
                if (skipFunctionResultCache || isDrilldown || !resultCache.TryGetValue(callInfo, out result))
                {
                    Func<Task<object>> compute = async () =>
                    {
                        try
                        {
                            var value = await ComputeAsync(computation, context).ConfigureAwait(false);
                            if (!skipFunctionResultCache)
                                resultCache[callInfo] = value;

                            return value;
                        }
                        catch (Exception exception)
                        {
                            return convertException.Convert(exception);
                        }
                    };

                    // Excel-DNA keys a running call by function name and parameters, compared one
                    // by one, so two cells with the same call share one computation; the cell gets
                    // the task's result when it completes, no thread waiting for it.
                    result = AsyncCalculations && !isDrilldown
                        ? ExcelAsyncUtil.RunTask(callerFunctionName, new object[] { connection.Identifier }.Concat(arguments ?? new object[0]).ToArray(), compute)
                        : compute().GetAwaiter().GetResult();
                }

                if (result is object[,] array)
                    Common.Container.Resolve<IArrayResizer>().QueueResizeJob(array, caller, callerFunctionName, context.CellAddressR1C1);

                return result;
            }
            catch (Exception exception)
            {
                return convertException.Convert(exception);
            }
        }

        /// <summary>
        /// Computes on a worker thread, counting the function as active until its value is there.
        /// </summary>
        private static async Task<object> ComputeAsync<TResult>(Func<IFunctionComputationContext, Task<TResult>> computation, IFunctionComputationContext context)
        {
            Common.Container.Resolve<IFunctionStartedEventSource>().OnFunctionStarted();
            try
            {
                return await Task.Run(() => computation(context)).ConfigureAwait(false);
            }
            finally
            {
                Common.Container.Resolve<IFunctionFinishedEventSource>().OnFunctionFinished();
            }
        }

        private static IFunctionComputationContext CreateConnectionlessContext(string callerFunctionName)
        {
            var caller = GetCaller();
            return caller == null
                ? new FunctionComputationContext(null, callerFunctionName, null, null, null, null)
                : new FunctionComputationContext(caller, callerFunctionName, (string)XlCall.Excel(XlCall.xlfReftext, caller, false), GetWorkbookName(caller), null, null);
        }

        /// <summary>
        /// The calling cell, or null when the function was not called from a cell (e.g. from VBA).
        /// </summary>
        private static ExcelReference GetCaller() => XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

        /// <summary>
        /// The sheet name comes as "[Book1.xlsx]Sheet1"; the workbook name is between the brackets.
        /// </summary>
        private static string GetWorkbookName(ExcelReference caller)
        {
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var start = sheetName.IndexOf('[');
            var end = sheetName.LastIndexOf(']');
            return start >= 0 && end > start ? sheetName.Substring(start + 1, end - start - 1) : sheetName;
        }

        /// <summary>
        /// The name of the worksheet function (the method marked [ExcelFunction]) that called in,
        /// otherwise of the first method outside this class.
        /// </summary>
        private static string GetCallingFunctionName()
        {
            MethodBase firstOutside = null;
            foreach (var frame in new StackTrace().GetFrames() ?? Array.Empty<StackFrame>())
            {
                var method = frame.GetMethod();
                if (method == null || method.DeclaringType == typeof(FunctionsHelper))
                    continue;

                if (method.IsDefined(typeof(ExcelFunctionAttribute), false))
                    return method.Name;

                firstOutside = firstOutside ?? method;
            }

            return firstOutside?.Name;
        }

        private class FunctionComputationContext : IFunctionComputationContext
        {
            public FunctionComputationContext(ExcelReference excelReference, string callerFunctionName, string cellAddressR1C1, string workbookName,
                AcumaticaConnection connection, WorkbookOptions workbookOptions)
            {
                ExcelReference = excelReference;
                CallerFunctionName = callerFunctionName;
                CellAddressR1C1 = cellAddressR1C1;
                WorkbookName = workbookName;
                Connection = connection;
                WorkbookOptions = workbookOptions;
            }

            public ExcelReference ExcelReference { get; }
            public string CallerFunctionName { get; }
            public string CellAddressR1C1 { get; }
            public string WorkbookName { get; }
            public AcumaticaConnection Connection { get; }
            public WorkbookOptions WorkbookOptions { get; }
        }
    }
}
