using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// Insert chart of accounts as its window drives it (its window can't open under Mono):
    /// the view model from the container, its one connection chosen, the active-accounts box
    /// ticked, its command run on the active cell of a workbook signed in to the ERP stand-in.
    /// </summary>
    [TestClass]
    public class InsertChartsOfAccountsViewModelTests
    {
        private readonly Mock<IMessageBoxService> _messageBoxes = new Mock<IMessageBoxService>();
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public async Task Start()
        {
            _erp = new ErpStandInForTests();
            // Message boxes are recorded and the connection list's rows hold just their connection:
            // the dialogs and the rows' brushes are WPF's, which Mono can't load.
            var listRows = new Mock<IConnectionListViewModelFactory>();
            listRows.Setup(f => f.Create(It.IsAny<AcumaticaConnection>())).Returns((AcumaticaConnection c) => Mock.Of<IConnectionListViewModel>(row => row.Connection == c));
            _host = new ReportsHostForTests(builder =>
            {
                builder.RegisterInstance(_messageBoxes.Object).As<IMessageBoxService>();
                builder.RegisterInstance(listRows.Object);
            });

            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }

        [TestCleanup]
        public void Stop()
        {
            ExcelDnaHost.SetSupportsDynamicArrays(true);
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void With_Dynamic_Arrays__The_Expanding_Formula_Spills_The_Active_Accounts()
        {
            _host.Application.get_Range("Sheet1!B2").Select();
            var viewModel = Common.Container.Resolve<IInsertChartOfAccountsViewModel>();

            InsertActiveAccounts(viewModel);

            ((string)_host.Application.get_Range("Sheet1!B2").Formula).Should().Be("=EXPANDACCOUNTRANGE(\"Demo\",,FALSE)");
            _host.Run("recalc");
            Column("Sheet1!B2:B13").Should().Equal("10100", "10200", "11000", "20000", "30000", "31000", "40000", "50000", "51000", "60000", "", "");
        }

        [TestMethod]
        public void Without_Dynamic_Arrays__The_Codes_Are_Written_As_Text()
        {
            ExcelDnaHost.SetSupportsDynamicArrays(false);
            _host.Application.get_Range("Sheet1!C3").Select();
            using var scope = Common.Container.BeginLifetimeScope(builder => builder.RegisterInstance<IAreDynamicArraysSupported>(new AreDynamicArraysSupportedService()));
            var viewModel = scope.Resolve<IInsertChartOfAccountsViewModel>();

            InsertActiveAccounts(viewModel);

            ((bool)_host.Application.get_Range("Sheet1!C3").HasFormula).Should().BeFalse();
            Column("Sheet1!C3:C13").Should().Equal("10100", "10200", "11000", "20000", "30000", "31000", "40000", "50000", "51000", "60000", "");
            ((string)_host.Application.get_Range("Sheet1!C3:C12").NumberFormat).Should().Be("@");
        }

        [TestMethod]
        public void Without_A_Connection_Chosen__A_Warning_And_Nothing_Written()
        {
            var viewModel = Common.Container.Resolve<IInsertChartOfAccountsViewModel>();
            viewModel.SelectedConnection = null;

            Execute(viewModel.InsertChartOfAccountsCommand);

            _messageBoxes.Verify(m => m.ShowOrScheduleWarning(Resources.Connection, Resources.PleaseSelectConnection, It.IsAny<nint?>()));
            viewModel.DialogResult.Should().BeNull();
            ((string)_host.Application.get_Range("Sheet1!A1").Formula).Should().Be("");
        }

        /// <summary>The one connection is chosen already; the box ticked and the button pressed, the dialog closes.</summary>
        private void InsertActiveAccounts(IInsertChartOfAccountsViewModel viewModel)
        {
            viewModel.SelectedConnection.Connection.Name.Should().Be("Demo");
            ((InsertChartsOfAccountsViewModel)viewModel).ShouldOnlyIncludeActiveAccounts = true;
            Execute(viewModel.InsertChartOfAccountsCommand);
            viewModel.DialogResult.Should().Be(true);
        }

        /// <summary>
        /// As the button runs it, on Excel's thread, which runs what is queued for it meanwhile and
        /// afterwards, while the cells' computations started by the command finish.
        /// </summary>
        private void Execute(System.Windows.Input.ICommand command)
        {
            var execution = ((IAsyncCommand)command).ExecuteAsync(null);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while ((!execution.IsCompleted || ExcelDnaHost.PendingAsyncCount > 0) && clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                _host.Application.MainThread.RunOne(TimeSpan.FromMilliseconds(20));
            }

            execution.GetAwaiter().GetResult();
        }

        private string[] Column(string address) =>
            ((object[,])_host.Application.get_Range(address).Value2).Cast<object>().Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) ?? "").ToArray();
    }
}
