using System;
using System.IO;
using System.Linq;
using ExcelDna.Integration;
using ExcelDna.Registration;
using ExcelHost;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core;
using Talbevia.Reports.ExcelInterop.Connection;
using Program = ExcelHost.Program;

namespace Talbevia.Reports
{
    /// <summary>
    /// R1: the Reports add-in loaded by the Excel stand-in as Excel-DNA loads it (AutoOpen), driven
    /// by the stand-in's typed commands.
    /// </summary>
    [TestClass]
    public class AddInTests
    {
        private readonly StringWriter _output = new StringWriter();
        private HostApplication _application;
        private Program _host;

        [TestInitialize]
        public void Start()
        {
            _application = HostApplication.New();
            _host = new Program(_application, _output);
            Run($"load {typeof(AddIn).Assembly.Location}", "new");
        }

        [TestCleanup]
        public void Stop()
        {
            Run("quit");
            ExcelDnaHost.SetMacroQueue(null);
            ServiceLocator.Container = null;
        }

        [TestMethod]
        public void AutoOpen__Registers_Localized_Functions__Builds_The_Container__A_Cell_Computes_UNIQUEBYPATTERN()
        {
            ExcelRegistration.RegisteredFunctions.Single(f => f.FunctionAttribute.Name == "ACCOUNTNAME")
                .FunctionAttribute.Description.Should().Be("Account name from the system");
            Common.Container.Should().NotBeNull().And.BeSameAs(ServiceLocator.Container);

            Run("set Sheet1!A1 10-100", "set Sheet1!A2 20-100", "set Sheet1!A3 10-200",
                "set Sheet1!B1 =UNIQUEBYPATTERN(A1:A3,\"##-???\")", "print Sheet1!B1:B2");

            Printed().Should().EndWith(new[] { "10", "20" });
        }

        [TestMethod]
        public void Workbook_Opened__Its_Connections_Loaded__Ribbon_ClearCache_Empties_Their_Function_Results()
        {
            var path = Path.Combine(Path.GetTempPath(), $"reports-{Guid.NewGuid():N}.xml");
            var connection = new AcumaticaConnection("Demo", "http://127.0.0.1:5080", "Demo", "admin", null, ConnectionStatus.Connected) { ID = Guid.NewGuid() };
            Common.SaveConnectionsToWorkbook(_application.ActiveWorkbook, new[] { connection });
            try
            {
                Run($"save {path}", "close", $"open {path}");

                var loaded = Common.GetLoadedConnections(_application.ActiveWorkbook).Single();
                loaded.Name.Should().Be("Demo");
                loaded.Url.Should().Be("http://127.0.0.1:5080");
                loaded.ID.Should().Be(connection.ID);

                loaded.Status = ConnectionStatus.Connected;
                var results = Common.GetConnectionScope(loaded).FunctionResultCache;
                results[new FunctionCallInfo("ACCOUNTNAME", new object[] { "Demo", "1000" })] = "Cash";
                Run("ribbon ClearCache");
                results.Should().BeEmpty();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [TestMethod]
        public void Function_Naming_A_Connection_The_Workbook_Does_Not_Hold__Shows_The_Connection_Not_Found_Error()
        {
            Run("set Sheet1!A1 =ACCOUNTNAME(\"Nope\",\"1000\")", "print Sheet1!A1");

            Printed().Last().Should().Be("Talbevia Reports ERROR: Connection Nope is not found in the workbook");
        }

        private void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                _host.Execute(command);
            }
        }

        private string[] Printed() => _output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }
}
