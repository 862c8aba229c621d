using System;
using System.Collections.Generic;
using System.ComponentModel;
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
using Talbevia.Reports.Exceptions;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// The options dialog's view model driven as its window drives it (bound properties, OK) in
    /// the Excel stand-in; the message boxes are mocks (their windows are WPF), the refresh it
    /// starts is watched.
    /// </summary>
    [TestClass]
    public class OptionsTests
    {
        private ReportsHostForTests _host;
        private readonly Mock<IRefreshActiveWorkbookService> _refresh = new Mock<IRefreshActiveWorkbookService>();
        private readonly Mock<IGIKeyFieldsEditor> _keyFieldsWindow = new Mock<IGIKeyFieldsEditor>();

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
                builder.RegisterInstance(_keyFieldsWindow.Object);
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

        /// <summary>
        /// GIOptionEditor.ShowAsync and GIKeyFieldsEditor.Show without their windows: the editor's view model
        /// loaded as ShowAsync loads it for an inquiry of a connection to the ERP stand-in, then typed into
        /// and clicked; the key fields window's view model loaded as Show loads it, its buttons clicked. An
        /// inquiry the server lacks fails the load with the error the options dialog's edit command handles.
        /// </summary>
        [TestMethod]
        public void GI_Option_Editor__Smart_Refresh_Keys_Take_The_Inquirys_Spelling__An_Unknown_One_Refuses_OK_Until_The_Key_Fields_Editor_Drops_It()
        {
            using var erp = new ErpStandInForTests();
            var connection = new AcumaticaConnection("Demo", erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Connected) { ID = Guid.NewGuid() };
            var option = new GIOption { ConnectionID = connection.ID, Name = "TalbeviaReportsPro-Accounts", RefreshMode = InquiryRefreshMode.FullRefresh };
            var editor = Common.Container.Resolve<IGIOptionEditorViewModel>();
            editor.LoadDataAsync(Common.Container.Resolve<IGIOptionItemViewModelFactory>().Create(connection, option)).GetAwaiter().GetResult();

            editor.KeyFields = new[] { "accountcd", "Nope", "type" };
            editor.RefreshMode = InquiryRefreshMode.SmartRefresh;
            editor.OKCommand.Execute(null);

            (editor.SmartRefreshField, editor.DialogResult).Should().Be(("LastModifiedDateTime", null));
            editor.KeyFields.Should().Equal("AccountCD", "Nope", "Type");
            // The text has no place for the unknown names passed to it.
            var errors = (INotifyDataErrorInfo)editor;
            errors.GetErrors(nameof(editor.KeyFields)).Cast<string>().Should().Equal(Resources.GIOptionsInvalidKeys);

            _keyFieldsWindow.Setup(w => w.Show(It.IsAny<IEnumerable<KeyFieldsItemViewModel>>(), It.IsAny<string[]>(), editor.Name))
                .Returns<IEnumerable<KeyFieldsItemViewModel>, string[], string>((candidates, current, name) =>
                {
                    var keys = Common.Container.Resolve<IGIKeyFieldsViewModel>();
                    keys.Load(candidates, current, name);
                    // The unknown one removed, the inquiry's declared key (listed first) added and moved to the top.
                    keys.SelectedKeyFieldIndex = 1;
                    keys.RemoveCommand.Execute(null);
                    keys.SelectedKeysFieldsCandidateIndex = 0;
                    keys.AddCommand.Execute(null);
                    keys.MoveUpCommand.Execute(null);
                    keys.MoveUpCommand.Execute(null);
                    keys.OKCommand.Execute(null);
                    return keys.DialogResult == true ? keys.KeyFieldItems.Select(k => k.Name).ToArray() : null;
                });
            editor.EditKeyFieldsCommand.Execute(null);
            editor.OKCommand.Execute(null);

            editor.KeyFields.Should().Equal("AccountID", "AccountCD", "Type");
            (errors.HasErrors, editor.DialogResult).Should().Be((false, (bool?)true));

            // One the server no longer has goes up to the options dialog, which offers to drop it (ShowAsync passes it on).
            option.Name = "TalbeviaReportsPro-Deleted";
            Func<Task> deleted = () => Common.Container.Resolve<IGIOptionEditorViewModel>().LoadDataAsync(Common.Container.Resolve<IGIOptionItemViewModelFactory>().Create(connection, option));
            deleted.Should().ThrowAsync<MetadataEntityNotFoundException>().Where(e => e.EntityName == option.Name).GetAwaiter().GetResult();
        }
    }
}
