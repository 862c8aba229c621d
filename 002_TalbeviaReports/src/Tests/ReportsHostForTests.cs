using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using ExcelHost;
using Talbevia.Reports.Core;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Inquiry;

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

        /// <summary>
        /// The connection saved into the active workbook and signed in as the connection editor signs
        /// in (the inquiry list read). Its cache database, the user's per server, tenant and user, is
        /// deleted first, so the test starts without one; its path is given back for the test to delete.
        /// </summary>
        public async Task<string> SignInAsync(AcumaticaConnection connection)
        {
            var cacheDatabasePath = new Talbevia.Reports.Database.GetCacheDatabasePathService(connection).CacheDatabasePath;
            File.Delete(cacheDatabasePath);
            Common.SaveConnectionsToWorkbook(Application.ActiveWorkbook, new[] { connection });
            await using (var inquiryManager = Common.Container.Resolve<IConnectionScopeResolver>().ResolveWithoutCaching<IManageInquiry>(connection))
            {
                await inquiryManager.Value.GetODataInquiryListAsync();
            }

            connection.Status = ConnectionStatus.Connected;
            return cacheDatabasePath;
        }

        /// <summary>
        /// Checks the condition until it holds or the seconds have passed, running the host's main
        /// thread (its command loop, where work scheduled on Excel's main thread runs) between checks.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until)
            {
                Run("print Sheet1!A1");
                Thread.Sleep(50);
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
            // A dialog made Windows Forms' context this thread's: the next host's main thread starts without it.
            SynchronizationContext.SetSynchronizationContext(null);
        }
    }
}
