using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Connection;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// Drilldown from the ribbon and from the Vba object, on a cell of a workbook signed in
    /// to the ERP stand-in: the cell's precedents are followed, their Talbevia formulas computed
    /// again while the collector runs, and the records behind the figures written on the
    /// drilldown sheet.
    /// </summary>
    [TestClass]
    public class DrilldownTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;
        private readonly Mock<IMessageBoxService> _messageBoxes = new Mock<IMessageBoxService>();

        [TestInitialize]
        public async Task Start()
        {
            _erp = new ErpStandInForTests();
            // Message boxes are recorded: their WPF dialogs can't open under Mono.
            _host = new ReportsHostForTests(builder => builder.RegisterInstance(_messageBoxes.Object).As<IMessageBoxService>());

            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void Ribbon_Drilldown__A_Block_Per_Kind_Of_Record__Each_Totalling_Its_Cell()
        {
            _host.Run("set Sheet1!A1 =ACCOUNTENDINGBALANCE(\"Demo\",\"ACTUAL\",,\"10100\",,,\"03-2024\")",
                "set Sheet1!A2 =PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"06-2024\")",
                "set Sheet1!A3 =PROJECTFORECASTAMOUNT(\"Demo\",\"PRJ001\",\"R1\",,,,,\"01-2025\",\"03-2025\")",
                "set Sheet1!A4 =PROJECTBUDGETAMOUNT(\"Demo\",\"PRJ001\")",
                "set Sheet1!B1 =SUM(A1:A4)");
            _host.Application.get_Range("Sheet1!B1").Select();

            _host.Run("ribbon Drilldown");

            _messageBoxes.Invocations.Should().BeEmpty();
            var rows = DrilldownRows();
            // Each block: its header, its records (sorted), its footer totalling them.
            rows.Select((row, index) => (row[0], index)).Where(x => x.Item1 == "Source Cell").Select(x => x.index).Should().Equal(0, 4, 10, 18);
            rows[0].Take(17).Last().Should().Be("Ending Balance");
            // GL history of 10100 in 03-2024, one row per branch.
            rows.Skip(1).Take(2).Select(r => (r[0], r[4], r[7], r[11], r[16])).Should().Equal(
                ("Sheet1!A1", "10100", "03-2024", "EAST", "-800"), ("Sheet1!A1", "10100", "03-2024", "MAIN", "53900"));
            // PM history, one row per period; the forecast and the budget lines of the project.
            rows.Skip(5).Take(4).Select(r => (r[0], r[4], r[8], r[11])).Should().Equal(
                ("Sheet1!A2", "DESIGN", "03-2024", "5000"), ("Sheet1!A2", "DESIGN", "04-2024", "5250"), ("Sheet1!A2", "DESIGN", "05-2024", "5500"), ("Sheet1!A2", "DESIGN", "06-2024", "5750"));
            rows.Skip(11).Take(6).Select(r => r[6]).Should().Equal("LABOR", "LABOR", "LABOR", "MATERIAL", "MATERIAL", "MATERIAL");
            rows.Skip(19).Take(5).Select(r => r[3] + " " + r[5]).Should().Equal("BUILD REVENUE", "BUILD LABOR", "BUILD MATERIAL", "DESIGN LABOR", "DESIGN REVENUE");
            // The footers' totals are the cells' figures.
            new[] { rows[3][16], rows[9][11], rows[17][10], rows[24][11] }.Should().Equal(Cells("Sheet1!A1:A4"));
        }

        [TestMethod]
        public void Vba_GetGLDrilldownSummary__The_GL_Lines_Behind_The_Cell__None_Without_A_Talbevia_Formula()
        {
            _host.Run("set Sheet1!A1 =ACCOUNTTURNOVER(\"Demo\",\"ACTUAL\",,\"10100\",,,\"01-2024\",\"03-2024\")",
                "set Sheet1!A2 =PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"06-2024\")",
                "set Sheet1!B1 =A1+A2",
                "set Sheet1!C1 =1+2");

            // The PM history behind A2 makes no line; the periods of a branch make one.
            new Vba().GetGLDrilldownSummary(_host.Application.get_Range("Sheet1!B1")).Cast<GLDrilldownSummary>()
                .Select(l => (l.Connection, l.SourceAddress, l.Ledger, l.Account, l.Subaccount, l.Branch))
                .Should().Equal(("Demo", "[Book1]Sheet1!A1", "ACTUAL", "10100", "000000", "EAST"), ("Demo", "[Book1]Sheet1!A1", "ACTUAL", "10100", "000000", "MAIN"));

            new Vba().GetGLDrilldownSummary(_host.Application.get_Range("Sheet1!C1")).Count.Should().Be(0);
        }

        [TestMethod]
        public void Periods_Of_A_Key_Merge_Into_One_Row_Ending_With_The_Latest_Period_Across_Years()
        {
            _host.Run("set Sheet1!A1 =ACCOUNTTURNOVER(\"Demo\",\"ACTUAL\",,\"10100\",,\"MAIN\",\"11-2024\",\"02-2025\")");
            _host.Application.get_Range("Sheet1!A1").Select();

            // From the cell's context menu this time.
            _host.Run("ribbon DrilldownContextMenu");

            // Debits 12400 + 12800 + 10000 + 10400, credits 7500 a period; 92600 at the end of 02-2025.
            var rows = DrilldownRows();
            rows.Should().HaveCount(3);
            new[] { rows[1][7], rows[1][8], rows[1][11], rows[1][13], rows[1][14], rows[1][15], rows[1][16] }
                .Should().Equal("11-2024", "02-2025", "MAIN", "77000", "45600", "30000", "92600");
            ((double)_host.Application.get_Range("Sheet1!A1").Value2).Should().Be(45600 - 30000);
        }

        [TestMethod]
        public void No_Talbevia_Formula__Several_Cells__A_Protected_Sheet__The_Users_Are_Told()
        {
            _host.Run("set Sheet1!A1 =ACCOUNTENDINGBALANCE(\"Demo\",\"ACTUAL\",,\"10100\",,,\"03-2024\")",
                "set Sheet1!B1 =SUM(A1:A1)",
                "set Sheet1!C1 =1+2");
            var sheets = _host.Application.ActiveWorkbook.Worksheets.Count;

            // A cell computing without Talbevia functions: nothing to show.
            _host.Application.get_Range("Sheet1!C1").Select();
            _host.Run("ribbon Drilldown");
            _messageBoxes.Verify(m => m.ShowOrScheduleInfo(Resources.DrilldownNoDataTitle, Resources.DrilldownNoData, It.IsAny<nint?>()));

            // Drilldown is on one cell.
            _host.Application.get_Range("Sheet1!A1:B1").Select();
            _host.Run("ribbon Drilldown");
            _messageBoxes.Verify(m => m.ShowOrScheduleExceptionIfNeededNoDirectUsage(It.Is<Exception>(e => e.Message == Resources.DrilldownSelectSingleCell), It.IsAny<nint?>()));

            // On a protected sheet the cell is computed again, but its precedents are not followed.
            _host.Application.get_Range("Sheet1!B1").Select();
            ((Worksheet)_host.Application.ActiveWorkbook.Worksheets[1]).Protect();
            _host.Run("ribbon Drilldown");
            _messageBoxes.Verify(m => m.ShowOrScheduleWarning(Resources.ProtectedSheetWarningTitle, Resources.ProtectedSheetWarning, It.IsAny<nint?>()));
            _messageBoxes.Verify(m => m.ShowOrScheduleInfo(Resources.DrilldownNoDataTitle, Resources.DrilldownNoData, It.IsAny<nint?>()), Times.Exactly(2));

            // No drilldown sheet was added.
            _host.Application.ActiveWorkbook.Worksheets.Count.Should().Be(sheets);
        }

        private string[] Cells(string address) =>
            ((object[,])_host.Application.get_Range(address).Value2).Cast<object>().Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The drilldown sheet's rows as far as they are used, each cell's value as text ("" for a blank).</summary>
        private string[][] DrilldownRows()
        {
            var values = (object[,])_host.Application.get_Range("DrilldownValues!A1:Z40").Value2;
            return Enumerable.Range(1, values.GetLength(0))
                .Select(r => Enumerable.Range(1, values.GetLength(1)).Select(c => Convert.ToString(values[r, c], System.Globalization.CultureInfo.InvariantCulture) ?? "").ToArray())
                .TakeWhile(row => row.Any(v => v.Length > 0))
                .ToArray();
        }
    }
}
