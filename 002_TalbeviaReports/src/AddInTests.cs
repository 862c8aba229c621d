using System;
using System.IO;
using System.Linq;
using ExcelDna.Registration;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core;
using Talbevia.Reports.Tests;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports add-in loaded by the Excel stand-in as Excel-DNA loads it (AutoOpen), driven
    /// by the stand-in's typed commands.
    /// </summary>
    [TestClass]
    public class AddInTests
    {
        private ReportsHostForTests _host;

        [TestInitialize]
        public void Start() => _host = new ReportsHostForTests();

        [TestCleanup]
        public void Stop() => _host.Dispose();

        [TestMethod]
        public void AutoOpen__Registers_Localized_Functions__Builds_The_Container__A_Cell_Computes_UNIQUEBYPATTERN()
        {
            ExcelRegistration.RegisteredFunctions.Single(f => f.FunctionAttribute.Name == "ACCOUNTNAME")
                .FunctionAttribute.Description.Should().Be("Account name from the system");
            Common.Container.Should().NotBeNull().And.BeSameAs(ServiceLocator.Container);

            _host.Run("set Sheet1!A1 10-100", "set Sheet1!A2 20-100", "set Sheet1!A3 10-200",
                "set Sheet1!B1 =UNIQUEBYPATTERN(A1:A3,\"##-???\")", "print Sheet1!B1:B2");

            _host.Printed().Should().EndWith(new[] { "10", "20" });
        }

        [TestMethod]
        public void Workbook_Opened__Its_Connections_Loaded__Ribbon_ClearCache_Empties_Their_Function_Results()
        {
            var path = Path.Combine(Path.GetTempPath(), $"reports-{Guid.NewGuid():N}.xml");
            var connection = new AcumaticaConnection("Demo", "http://127.0.0.1:5080", "Demo", "tester", null, ConnectionStatus.Connected) { ID = Guid.NewGuid() };
            Common.SaveConnectionsToWorkbook(_host.Application.ActiveWorkbook, new[] { connection });
            try
            {
                _host.Run($"save {path}", "close", $"open {path}");

                var loaded = Common.GetLoadedConnections(_host.Application.ActiveWorkbook).Single();
                loaded.Name.Should().Be("Demo");
                loaded.Url.Should().Be("http://127.0.0.1:5080");
                loaded.ID.Should().Be(connection.ID);

                loaded.Status = ConnectionStatus.Connected;
                var results = Common.GetConnectionScope(loaded).FunctionResultCache;
                results[new FunctionCallInfo("ACCOUNTNAME", new object[] { "Demo", "1000" })] = "Cash";
                _host.Run("ribbon ClearCache");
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
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Nope\",\"1000\")", "print Sheet1!A1");

            _host.Printed().Last().Should().Be("Talbevia Reports ERROR: Connection Nope is not found in the workbook");
        }

    }
}
