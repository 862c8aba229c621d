using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Service;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// R17: the options dialog's view model driven as its window drives it (bound properties, OK) in
    /// the Excel stand-in; the message boxes are mocks (their windows are WPF), the refresh it
    /// starts is watched.
    /// </summary>
    [TestClass]
    public class OptionsTests
    {
        private ReportsHostForTests _host;
        private readonly Mock<IRefreshActiveWorkbookService> _refresh = new Mock<IRefreshActiveWorkbookService>();

        [TestInitialize]
        public void Start()
        {
            _host = new ReportsHostForTests();
            var application = Common.ExcelApplication;
            AddIn.InitContainer(builder =>
            {
                builder.RegisterInstance(new Mock<IMessageBoxService>().Object);
                builder.RegisterInstance(new Mock<IMessageBoxErrorHandler>().Object);
                builder.RegisterInstance(new Mock<INonThreadSafeShowMessageBox>().Object);
                builder.RegisterInstance(_refresh.Object);
            });
            Common.Container.Resolve<IGetExcelApplication>().Application = application;
            _refresh.Setup(r => r.RefreshActiveWorkbookAsync(It.IsAny<CacheClearingBehavior>(), It.IsAny<CancellationToken?>())).Returns(Task.CompletedTask);
        }

        [TestCleanup]
        public void Stop() => _host.Dispose();

        [TestMethod]
        public void OK__Options_And_GI_Options_Saved_Into_The_Workbook_And_Read_Back__A_Changed_Balance_Sign_Refreshes_Keeping_The_Cache()
        {
            var workbook = _host.Application.ActiveWorkbook;
            var connection = new AcumaticaConnection("Demo", "http://127.0.0.1:9", "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            Common.SaveConnectionsToWorkbook(workbook, new[] { connection });
            var optionsManager = Common.Container.Resolve<IWorkbookOptionsManager>();
            var saved = new WorkbookOptions();
            var accounts = new GIOption { ConnectionID = connection.ID, Name = "TalbeviaReportsPro-Accounts", RefreshMode = InquiryRefreshMode.FullRefresh, KeyFields = new[] { "AccountID" } };
            // An option of a connection the workbook no longer has is dropped on OK.
            var orphan = new GIOption { ConnectionID = Guid.NewGuid(), Name = "TalbeviaReportsPro-Ledgers", RefreshMode = InquiryRefreshMode.FullRefresh, KeyFields = new[] { "LedgerID" } };
            saved.GIOptions[accounts.Key] = accounts;
            saved.GIOptions[orphan.Key] = orphan;
            optionsManager.SaveOptionsToWorkbook(workbook, saved);

            var options = Common.Container.Resolve<IOptionsViewModel>();
            options.GIOptionItems.Select(i => i.Name).Should().Equal("TalbeviaReportsPro-Accounts");
            options.AccountBalanceSign = BalanceSign.Reversed;
            options.RefreshDataOnOpen = true;
            options.OKCommand.Execute(null);

            options.DialogResult.Should().BeTrue();
            optionsManager.LoadOptionsFromWorkbook(workbook);
            var read = optionsManager.GetWorkbookOptions(workbook.Name);
            (read.AccountBalanceSign, read.RefreshDataOnOpen, read.IgnoreNoMatchRange).Should().Be((BalanceSign.Reversed, true, false));
            read.GIOptions.Values.Should().ContainSingle().Which.Should().BeEquivalentTo(accounts);
            _refresh.Verify(r => r.RefreshActiveWorkbookAsync(CacheClearingBehavior.KeepCache, It.IsAny<CancellationToken?>()), Times.Once);
        }

        [TestMethod]
        public void OK__Only_The_Options_That_Take_Effect_Later_Changed__No_Refresh()
        {
            var options = Common.Container.Resolve<IOptionsViewModel>();
            options.RefreshExternalDataOnRefresh = !options.RefreshExternalDataOnRefresh;
            options.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm = !options.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm;

            options.OKCommand.Execute(null);

            Common.GetWorkbookOptions(_host.Application.ActiveWorkbook).RefreshExternalDataOnRefresh.Should().Be(options.RefreshExternalDataOnRefresh);
            _refresh.VerifyNoOtherCalls();
        }
    }
}
