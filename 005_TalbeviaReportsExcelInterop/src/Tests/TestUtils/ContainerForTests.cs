using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.NX.Tools;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.View;

namespace Talbevia.Reports.ExcelInterop.Tests.TestUtils
{
    /// <summary>
    /// The add-in's container with the host seams replaced: the Excel application, Excel's main
    /// thread (the calling thread; queued macros run at once in the Excel-DNA stand-in) and the
    /// WPF dialogs (the long-running process dialog runs its worker directly).
    /// </summary>
    public static class ContainerForTests
    {
        public static IContainer Build(Application application, Action<ContainerBuilder> onBeforeBuild = null)
        {
            var mainThreadId = Thread.CurrentThread.ManagedThreadId;
            return Talbevia.NX.Tools.CompositionRoot.BuildContainer(builder =>
            {
                DropShowDialogService(builder);
                builder.RegisterInstance(Mock.Of<IGetExcelApplication>(x => x.Application == application));
                builder.RegisterInstance(Mock.Of<IGetMainThreadId>(x => x.MainThreadId == mainThreadId));
                // The message dialog's service stands in for the WPF dialog (ShowDialogService).
                builder.RegisterInstance(Mock.Of<IMessageDialogService>());
                builder.RegisterInstance(DirectLongRunningProcessStarter());
                onBeforeBuild?.Invoke(builder);
            });
        }

        /// <summary>
        /// Stands in for the long-running WPF progress dialog: the worker runs directly.
        /// </summary>
        public static IStartLongRunningProcess DirectLongRunningProcessStarter()
        {
            var starter = new Mock<IStartLongRunningProcess>();
            starter.Setup(x => x.ExecuteAsync(It.IsAny<Func<IReportProgress, Task>>(), It.IsAny<bool>()))
                .Returns(async (Func<IReportProgress, Task> worker, bool _) => { await worker(Mock.Of<IReportProgress>()); return true; });
            return starter.Object;
        }

        /// <summary>
        /// Mono can't load ShowDialogService (its methods are constrained to WPF's Window), so Build
        /// would throw at its registration; it is taken out of the builder.
        /// </summary>
        public static void DropShowDialogService(ContainerBuilder builder)
        {
            var callbacks = (IList<DeferredCallback>)typeof(ContainerBuilder)
                .GetField("_configurationCallbacks", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(builder);
            callbacks.Remove(callbacks.Single(callback => callback.Callback.Target?.GetType().GetFields()
                .Select(field => field.GetValue(callback.Callback.Target))
                .Any(registration => registration?.GetType().GetProperty("ActivatorData")?.GetValue(registration) is ConcreteReflectionActivatorData data
                    && data.ImplementationType.Name == "ShowDialogService") == true));
        }
    }
}
