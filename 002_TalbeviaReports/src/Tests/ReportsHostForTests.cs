using System;
using System.IO;
using System.Reflection;
using Autofac;
using ExcelDna.Integration;
using ExcelHost;
using Talbevia.Reports.Core;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Tests
{
    /// <summary>
    /// The Excel stand-in with the Reports add-in loaded as Excel-DNA loads it (AutoOpen) and one
    /// new workbook, driven by the stand-in's typed commands; quit and forgotten on Dispose.
    /// </summary>
    public sealed class ReportsHostForTests : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly Program _program;

        public ReportsHostForTests()
        {
            Application = HostApplication.New();
            _program = new Program(Application, _output);
            Run($"load {typeof(AddIn).Assembly.Location}", "new");
        }

        /// <summary>
        /// The same, with the add-in's container built again with the test's registrations (e.g.
        /// message boxes in place of the WPF dialogs, which Mono can't load) and AutoOpen's steps
        /// after the container taken again.
        /// </summary>
        public ReportsHostForTests(Action<ContainerBuilder> onBeforeBuild) : this()
        {
            AddIn.InitContainer(onBeforeBuild);
            ServiceLocator.Container.Resolve<IGetExcelApplication>().Application = Application.As<Microsoft.Office.Interop.Excel.Application>();
            typeof(AddIn).GetMethod("BootstrapServices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            AppEventsSink.HandleWorkbookOpen(Application.As<Microsoft.Office.Interop.Excel.Application>().ActiveWorkbook);
        }

        public HostApplication Application { get; }

        public void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                _program.Execute(command);
            }
        }

        public string[] Printed() => _output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        public void Dispose()
        {
            Run("quit");
            // Connection scopes are kept per process (by server, tenant and user): the next host starts without them.
            ConnectionScopeManager.ClearAllScopesAsync().GetAwaiter().GetResult();
            ExcelDnaHost.SetMacroQueue(null);
            ServiceLocator.Container = null;
        }
    }
}
