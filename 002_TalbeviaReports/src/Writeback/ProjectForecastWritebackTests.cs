using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Newtonsoft.Json.Linq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ViewModel;
using Talbevia.Reports.Tests;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports.Writeback
{
    /// <summary>
    /// Project forecast lines typed into cells (WRITEBACKPROJECTFORECAST and
    /// WRITEBACKPROJECTUPDATEBUDGET) imported from the ribbon and through the Vba object into the ERP stand-in, read
    /// back from its forecast and budget rows. The progress dialog can't open under Mono: its view
    /// model runs the worker as the window would; message boxes are recorded.
    /// </summary>
    [TestClass]
    public class ProjectForecastWritebackTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;
        private readonly Mock<IMessageBoxService> _messageBoxes = new Mock<IMessageBoxService>();
        private readonly Mock<IMessageBoxErrorHandler> _errors = new Mock<IMessageBoxErrorHandler>();

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            AddIn.InitContainer(builder =>
            {
                builder.RegisterInstance(_messageBoxes.Object).As<IMessageBoxService>();
                builder.RegisterInstance(_errors.Object).As<IMessageBoxErrorHandler>();
                builder.RegisterType<ProgressDialogRunByItsViewModel>().As<IStartLongRunningProcess>();
                // The new-worksheet dialog's connection rows pick their colours from WPF's brushes, which Mono hasn't.
                builder.RegisterType<ViewModel.ConnectionManagerTests.Row>().As<Service.IConnectionListViewModel>();
                // The licensing server can't be reached here: it answers as for a site it holds no licence for.
                builder.RegisterInstance(Mock.Of<ILicenseProvider>(p => p.GetLicenseAsync(It.IsAny<string>(), It.IsAny<CancellationToken>()) == Task.FromException<License>(new LicenseNotFoundException())));
            });
            Common.Container.Resolve<IGetExcelApplication>().Application = _host.Application.As<Application>();
            SignInAsync().GetAwaiter().GetResult();
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void Lines_Imported_From_The_Ribbon_Reach_The_Forecast_Rows__The_Budget_Takes_The_Revised_Totals__The_Cells_Show_Their_Status()
        {
            _host.Run(
                "set Sheet1!A1 =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R5\",\"BUILD\",\"MATERIAL\",\"02-200\",\"CEMENT\",\"01-2025\",10,150,12,180,\"Cement\")",
                "set Sheet1!A2 =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R5\",\"BUILD\",\"MATERIAL\",\"02-200\",\"CEMENT\",\"02-2025\",20,300,22,330,\"Cement\")",
                // No cost code: the connection's default one.
                "set Sheet1!A3 =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R5\",\"DESIGN\",\"LABOR\",,,\"01-2025\",5,500,6,600)",
                "set Sheet1!A4 =WRITEBACKPROJECTUPDATEBUDGET(\"Demo\",\"PRJ001\",\"R5\")",
                "print Sheet1!A1:A4");
            _host.Printed().Skip(_host.Printed().Length - 4).Should().AllBe("Pending");

            // The ribbon's button returns at once; the import goes on in Excel's idle time.
            _host.Run("ribbon ProjectForecastImport", "print Sheet1!A1:A4");
            for (var wait = 0; wait < 300 && _host.Printed().Last() == "Pending"; wait++)
            {
                Thread.Sleep(100);
                _host.Run("print Sheet1!A1:A4");
            }

            _host.Printed().Skip(_host.Printed().Length - 4).Should().Equal("Project Line Update Status", "Project Line Update Status", "Project Line Update Status", "Project Budget Update Status");
            Rows("PMForecastDetail", "RevisionID eq 'R5'").Select(r => $"{r["TaskID"]} {r["CostCodeID"]} {r["AccountGroupID"]} {r["InventoryID"]} {r["FinPeriodID"]} {r["Qty"]} {r["CuryAmount"]} {r["RevisedQty"]} {r["CuryRevisedAmount"]}")
                .Should().BeEquivalentTo("2 3 2 2 012025 10 150 12 180", "2 3 2 2 022025 20 300 22 330", "1 1 3 1 012025 5 500 6 600");
            // The budget update runs on the server after it was asked for (R5's revised totals replace 16500 and 22000);
            // the import ends, with its info box, on Excel's main thread after it.
            string[] budget = null;
            _host.WaitUntil(() =>
                (budget = Rows("PMBudget", "ProjectID eq 2").Select(r => $"{r["TaskID"]} {r["CostCodeID"]} {r["AccountGroupID"]} {r["InventoryID"]} {r["CuryRevisedAmount"]} {r["RevisedQty"]}").ToArray())
                .Contains("1 1 3 1 600 6") && _messageBoxes.Invocations.Count > 0, 15);

            budget.Should().Contain(new[] { "2 3 2 2 510 34", "1 1 3 1 600 6" });
            _messageBoxes.Verify(m => m.ShowOrScheduleInfo(It.IsAny<string>(), It.IsAny<string>()), Times.Once);
        }

        [TestMethod]
        public void Lines_Go_In_Batches_Of_Ten__A_Batch_The_Server_Refuses_Shows_Its_Error__Later_Steps_Are_Not_Sent__A_Line_Failing_Its_Checks_Stays_Out()
        {
            // Lines 11 and 12 name a task of another project: the add-in's task cache holds the code, the server refuses it.
            for (var line = 1; line <= 12; line++)
            {
                _host.Run($"set Sheet1!A{line} =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R6\",\"{(line > 10 ? "PHASE1" : "BUILD")}\",\"LABOR\",\"02-200\",,\"{line:00}-2025\",{line},{line * 100})");
            }

            _host.Run(
                "set Sheet1!A13 =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R6\",\"BUILD\",\"NOPE\",,,\"01-2025\",1,100)",
                "set Sheet1!A14 =WRITEBACKPROJECTFORECAST(\"Demo\",\"PRJ001\",\"R6\",\"BUILD\",\"LABOR\",,,\"01-2025\")",
                "set Sheet1!B1 =WRITEBACKPROJECTUPDATEBUDGET(\"Demo\",\"PRJ001\",\"R6\")",
                "vba ImportProjectForecastSheet Sheet1",
                "print Sheet1!A1:B14");

            var statuses = _host.Printed().Skip(_host.Printed().Length - 14).Select(row => row.Split('\t')).ToArray();
            statuses.Take(10).Select(row => row[0]).Should().AllBe("Project Line Update Status");
            statuses.Skip(10).Take(2).Select(row => row[0]).Should().AllBe("Talbevia Reports ERROR: Task 'PHASE1' was not found.");
            statuses[12][0].Should().Be("Talbevia Reports ERROR: The account group NOPE specified does not exist in the system.");
            statuses[13][0].Should().Be("Skipped");
            statuses[0][1].Should().Be("Pending");
            Rows("PMForecastDetail", "RevisionID eq 'R6'").Select(r => (string)r["FinPeriodID"]).Should().BeEquivalentTo(Enumerable.Range(1, 10).Select(m => $"{m:00}2025"));
            _errors.Verify(e => e.HandleIfNeeded(It.Is<Exception>(x => x.Message == "Task 'PHASE1' was not found."), It.IsAny<IntPtr?>()), Times.Once);
            _messageBoxes.Verify(m => m.ShowOrScheduleInfo(It.IsAny<string>(), It.IsAny<string>()), Times.Never);
        }

        [TestMethod]
        public void New_Worksheet_As_Its_Dialogs_Command_Writes_It__A_Typed_Line_And_The_Budget_Update_Show_Pending()
        {
            // The dialog's list holds the workbook's one connection, preselected; OK runs the command (the view model is internal: read as its binding reads it).
            var dialog = (BasicDialogViewModel)Common.Container.Resolve(typeof(AddIn).Assembly.GetType("Talbevia.Reports.Service.INewProjectForecastWorksheetViewModel", true));
            var written = ((IAsyncCommand)dialog.GetType().GetProperty("NewProjectForecastWorksheetCommand").GetValue(dialog)).ExecuteAsync(null);
            for (var i = 0; i < 100 && !written.IsCompleted; i++)
            {
                Thread.Sleep(50);
                _host.Run("recalc");
            }

            written.GetAwaiter().GetResult();
            dialog.DialogResult.Should().BeTrue();
            var sheet = "'" + Properties.Resources.ProjectForecastWritebackSheet + "'!";
            _host.Run($"print {sheet}A3:E3", $"print {sheet}A7:K7", $"print {sheet}J8:K8");
            // The labels read 002's resources; an empty row's status and the budget update without project stay blank.
            _host.Printed().Should().EndWith(new[] { "Connection:\tDemo\t\tUpdate Project Forecast:\t",
                "Task\tAccount Group\tCost Code\tInventoryID\tFinancial Period\tOriginal Quantity\tOriginal Amount\tRevised Quantity\tRevised Amount\tDescription\tProject Line Update Status", "\t" });

            _host.Run($"set {sheet}B4 PRJ001", $"set {sheet}B5 R5",
                $"set {sheet}A8 BUILD", $"set {sheet}B8 MATERIAL", $"set {sheet}E8 01-2025", $"set {sheet}F8 10", $"set {sheet}G8 150",
                $"print {sheet}K8", $"print {sheet}E3");
            _host.Printed().Should().EndWith(new[] { "Pending", "Pending" });
        }

        private async Task SignInAsync()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }

        /// <summary>The ERP stand-in's rows of an inquiry, read through its OData service as the tenant's admin.</summary>
        private JObject[] Rows(string inquiry, string filter)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:admin123")));
            var json = client.GetStringAsync($"{_erp.Url}/ODataV4/Demo/TalbeviaReportsPro-{inquiry}?$filter={Uri.EscapeDataString(filter)}").GetAwaiter().GetResult();
            return JObject.Parse(json)["value"].OfType<JObject>().ToArray();
        }

        /// <summary>The progress dialog as its window runs it: the view model's command runs the worker; the dialog's result is returned.</summary>
        private sealed class ProgressDialogRunByItsViewModel : IStartLongRunningProcess
        {
            private readonly Func<bool, ILongRunningProcessViewModel> _viewModelFactory;

            public ProgressDialogRunByItsViewModel(Func<bool, ILongRunningProcessViewModel> viewModelFactory)
            {
                _viewModelFactory = viewModelFactory;
            }

            public async Task<bool> ExecuteAsync(Func<IReportProgress, Task> action, bool shouldDisableEvents = true)
            {
                using var viewModel = _viewModelFactory(shouldDisableEvents);
                viewModel.Worker = action;
                await viewModel.ExecuteCommand.ExecuteAsync(null);
                return viewModel.DialogResult == true;
            }
        }
    }
}
