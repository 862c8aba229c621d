using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.VbaCallbacks;
using Talbevia.Reports.Tests;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports ribbon's and Vba's triggers of refresh, zero hiding, formula removal and
    /// distribution, run in the Excel stand-in signed in to the ERP stand-in. The container is built
    /// again with the message boxes as mocks (their windows are WPF) and the main-thread dispatcher
    /// (WPF's) posting to the stand-in's main thread.
    /// </summary>
    [TestClass]
    public class ReportsTriggersTests
    {
        private readonly Mock<IMessageBoxService> _messageBox = new Mock<IMessageBoxService>();
        private readonly Mock<IMessageBoxErrorHandler> _errorHandler = new Mock<IMessageBoxErrorHandler>();
        private readonly Mock<IStartLongRunningProcess> _progressWindow = new Mock<IStartLongRunningProcess>(MockBehavior.Strict);
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private IContainer _container;
        private string _cacheDatabasePath;
        private string _copyPath;
        private string _bookPath;
        private string _pdfPath;
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            var autoOpenContainer = Common.Container;
            AddIn.InitContainer(builder =>
            {
                builder.RegisterInstance(_messageBox.Object);
                builder.RegisterInstance(_errorHandler.Object);
                // The one-time notice of remembered ranges is a WPF window.
                builder.RegisterInstance(new Mock<Talbevia.Reports.ExcelInterop.ZeroesHiding.INotifyAboutNewHideZeroRangesBehaviour>().Object);
                // Excel's main-thread dispatcher is WPF's: here it is the stand-in's main thread (its command loop).
                var mainThread = new Mock<IDangerousRunOnMainThread>();
                mainThread.Setup(m => m.BeginInvoke(It.IsAny<Action>())).Callback<Action>(_host.Application.MainThread.Post);
                builder.RegisterInstance(mainThread.Object);
                // The progress window (WPF): set up by the test that gets that far.
                builder.RegisterInstance(_progressWindow.Object);
            });
            _container = Common.Container;
            autoOpenContainer.Dispose();
            // What AutoOpen does with its container.
            _container.Resolve<IGetExcelApplication>().Application = (Application)ExcelDnaUtil.Application;
            _container.Resolve<IExcelCalculatedObservable>();
            _container.Resolve<ISafeExcelCalculatedObservable>();
        }

        [TestCleanup]
        public void Stop()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            _host.Dispose();
            _erp.Dispose();
            if (_cacheDatabasePath != null) File.Delete(_cacheDatabasePath);
            if (_copyPath != null) File.Delete(_copyPath);
            if (_bookPath != null) File.Delete(_bookPath);
            if (_pdfPath != null) File.Delete(_pdfPath);
        }

        [TestMethod]
        public void Ribbon_RefreshSmart__Recomputes_The_Cell_With_The_Account_Changed_On_The_Server()
        {
            SignIn();
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")");
            WaitForCalculationsToSettle();
            var refreshed = 0;
            _container.Resolve<IFullyCalculatedAfterRefreshObservable>().FullyCalculatedAfterRefresh.Subscribe(_ => refreshed++);
            // The server changes one account; the smart refresh asks for what changed since.
            File.WriteAllText(_erp.DataFile, File.ReadAllText(_erp.DataFile)
                .Replace("\"Description\": \"Cash in bank\", \"AccountClass\": \"CASH\", \"Type\": \"Asset\", \"AccountGroupID\": null, \"IsYtdNetIncAccountID\": false, \"ConsolAccountCD\": \"1000\", \"LastModifiedDateTime\": \"2024-01-02T09:15:00.000\"",
                         "\"Description\": \"Main bank\", \"AccountClass\": \"CASH\", \"Type\": \"Asset\", \"AccountGroupID\": null, \"IsYtdNetIncAccountID\": false, \"ConsolAccountCD\": \"1000\", \"LastModifiedDateTime\": \"2026-01-02T09:15:00.000\""));

            var printed = RunUntilPrinted("ribbon RefreshSmart", "Sheet1!A1", "Main bank");
            printed.Should().Be("Main bank");
            _host.WaitUntil(() => refreshed == 1);
            refreshed.Should().Be(1, "the refresh, once calculated, is told complete (the VBA refresh callbacks)");
            _errorHandler.Invocations.Should().BeEmpty();
        }

        [TestMethod]
        public void Ribbon_RefreshCancel__Stops_The_Server_Reads_Then_Going__The_Next_Refresh_Reads_Again()
        {
            SignIn();
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")");
            WaitForCalculationsToSettle();

            // The subaccounts aren't loaded yet: their read starts after the cancel.
            _host.Run("ribbon RefreshCancel", "set Sheet1!B1 =SUBACCOUNTNAME(\"Demo\",\"00-0000\")");
            RunUntilPrinted("recalc", "Sheet1!B1", "Talbevia Reports ERROR: A task was canceled.").Should().Be("Talbevia Reports ERROR: A task was canceled.");

            RunUntilPrinted("ribbon RefreshSmart", "Sheet1!B1", "Default").Should().Be("Default");
            _errorHandler.Invocations.Should().BeEmpty();
        }

        [TestMethod]
        public void Vba_HideZeroRows__Hides_The_Zero_Row__AutoHide_Reapplied_From_The_Ribbon__UnhideAll_Shows_All()
        {
            _host.Run("set Sheet1!A1 Revenue", "set Sheet1!B1 100", "set Sheet1!A2 Costs", "set Sheet1!B2 0", "set Sheet1!A3 Other", "set Sheet1!B3 =B1-B2");
            var sheet = _host.Application.ActiveWorkbookModel.ActiveSheetModel;

            _host.Run("vba HideZeroRows Sheet1!B1:B3");
            sheet.HiddenRows.Should().BeEquivalentTo(new[] { 2 });

            // Remembered: once the cost is booked the revenue-less row is the one hidden.
            _host.Run("vba AddToAutoHideUnhideRows Sheet1!B1:B3", "set Sheet1!B2 100", "set Sheet1!B1 0", "ribbon ReapplyHideZeroRanges");
            _host.WaitUntil(() => sheet.HiddenRows.SetEquals(new[] { 1 }));
            sheet.HiddenRows.Should().BeEquivalentTo(new[] { 1 });

            _host.Run("vba UnhideAll");
            sheet.HiddenRows.Should().BeEmpty();
            _host.Run("vba ProcessAllAutoHideRanges");
            sheet.HiddenRows.Should().BeEmpty("UnhideAll forgot the sheet's remembered ranges");
        }

        [TestMethod]
        public void Ribbon_HideZeroColumns_Buttons__Act_On_The_Selection__The_Marked_One_Follows_Its_Values()
        {
            _host.Run("set Sheet1!A1 5", "set Sheet1!B1 0", "set Sheet1!C1 7", "set Sheet1!D1 0", "set Sheet1!E1 0");
            var sheet = _host.Application.ActiveWorkbookModel.ActiveSheetModel;

            _host.Application.get_Range("Sheet1!A1:B1").Select();
            _host.Run("ribbon HideZeroColumnsButton");
            _host.WaitUntil(() => sheet.HiddenColumns.Count > 0);
            sheet.HiddenColumns.Should().BeEquivalentTo(new[] { 2 });

            // Only the selection is marked: D1 and E1 stay shown while their zeroes stand.
            _host.Application.get_Range("Sheet1!C1:D1").Select();
            _host.Run("ribbon HideZeroColumnsAutoHideUnhide");
            _host.WaitUntil(() => sheet.HiddenColumns.SetEquals(new[] { 2, 4 }));
            sheet.HiddenColumns.Should().BeEquivalentTo(new[] { 2, 4 });
            _host.Run("set Sheet1!D1 3", "set Sheet1!C1 0", "ribbon ReapplyHideZeroRanges");
            _host.WaitUntil(() => sheet.HiddenColumns.SetEquals(new[] { 2, 3 }));
            sheet.HiddenColumns.Should().BeEquivalentTo(new[] { 2, 3 });
            _errorHandler.Invocations.Should().BeEmpty();
        }

        [TestMethod]
        public void Vba_CopyWorkbookWithoutFormulas__Saves_A_Copy_With_Values_In_Place_Of_Talbevia_Formulas_Only()
        {
            SignIn();
            _copyPath = Path.Combine(Path.GetTempPath(), $"copy-{Guid.NewGuid():N}.xlsx");
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")", "set Sheet1!B1 5", "set Sheet1!C1 =B1*2");

            // Refused while Excel's calculation is not yet seen settled, as at Excel's start.
            _host.Run($"vba CopyWorkbookWithoutFormulas {_copyPath}");
            _messageBox.Verify(m => m.ShowOrScheduleWarning(Core.Properties.Resources.ProductName, Core.Properties.Resources.CalculationsInProgress, It.IsAny<IntPtr?>()));
            File.Exists(_copyPath).Should().BeFalse();

            WaitForCalculationsToSettle();
            _host.Run($"vba CopyWorkbookWithoutFormulas {_copyPath}");

            File.Exists(_copyPath).Should().BeTrue();
            var copy = _host.Application.OpenWorkbooks.Single(w => w.FullName == _copyPath);
            var cells = copy.SheetList.Single(s => s.Name == "Sheet1");
            (cells.GetCell(1, 1).Formula, cells.GetCell(1, 1).Value).Should().Be((null, "Cash in bank"));
            cells.GetCell(1, 3).Formula.Should().NotBeNull();
        }

        [TestMethod]
        public void Ribbon_RemoveFormulasAll_And_TalbeviaOnly__Save_The_Proposed_Copy_With_Values_In_Place_Of_The_Mode_s_Formulas()
        {
            _bookPath = Path.Combine(Path.GetTempPath(), $"book-{Guid.NewGuid():N}.xlsx");
            _copyPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(_bookPath) + " " + Core.Properties.Resources.NoFormulasFileSuffix + ".xlsx");
            _host.Run($"save {_bookPath}");
            SignIn();
            // A fraction (D1) under a culture whose decimal separator is a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")", "set Sheet1!B1 5", "set Sheet1!C1 =B1*2", "set Sheet1!D1 =B1/4");
            WaitForCalculationsToSettle();

            foreach (var (button, plainFormulaKept) in new[] { ("RemoveFormulasAll", false), ("RemoveFormulasTalbeviaOnly", true) })
            {
                // The copy is made under the name the Save As dialog proposes, then opened (and closed here to read its file).
                _host.Run($"ribbon {button}");
                _host.WaitUntil(() => _host.Application.OpenWorkbooks.Any(w => w.FullName == _copyPath) || _errorHandler.Invocations.Count > 0);
                _host.Run("close", $"open {_copyPath}");
                var cells = _host.Application.OpenWorkbooks.Single(w => w.FullName == _copyPath).SheetList.Single(s => s.Name == "Sheet1");
                (cells.GetCell(1, 1).Formula, cells.GetCell(1, 1).Value).Should().Be((null, "Cash in bank"), button);
                // A number taken in place of a formula is written as an array constant (={10}), as the copy does for Excel.
                (cells.GetCell(1, 3).FormulaText == "=B1*2").Should().Be(plainFormulaKept, button);
                cells.GetCell(1, 3).Value.Should().Be(10d, button);
                (cells.GetCell(1, 4).Value, cells.GetCell(1, 5)?.Value).Should().Be((1.25d, null), button);
                _host.Run("close");
                File.Delete(_copyPath);
            }

            _errorHandler.Invocations.Should().BeEmpty();
        }

        [TestMethod]
        public void Vba_HideZeroColumns_Then_Ribbon_UnhideAll__Shows_The_Hidden_Columns_Again()
        {
            _host.Run("set Sheet1!D10 0", "set Sheet1!E10 4", "set Sheet1!F10 0");
            var sheet = _host.Application.ActiveWorkbookModel.ActiveSheetModel;
            _host.Run("vba HideZeroColumns Sheet1!D10:F10");
            sheet.HiddenColumns.Should().BeEquivalentTo(new[] { 4, 6 });

            _host.Run("ribbon UnhideAllButton");
            _host.WaitUntil(() => sheet.HiddenColumns.Count == 0);
            sheet.HiddenColumns.Should().BeEmpty();
            sheet.HiddenRows.Should().BeEmpty();
        }

        [TestMethod]
        public void Vba_RunDistributionList_And_Ribbon_Validate__On_A_Sheet_Holding_No_List__Stop_With_The_Template_Error()
        {
            _host.Run("vba RunDistributionList Sheet1", "ribbon ValidateDistributionList");

            _host.Printed().Should().Contain("error: " + Core.Properties.Resources.InvalidTemplate);
            _errorHandler.Verify(h => h.HandleIfNeeded(It.IsAny<DistributionListValidationException>(), It.IsAny<IntPtr?>()));
            _messageBox.Invocations.Should().BeEmpty("nothing was distributed nor found valid");
        }

        [TestMethod]
        public void Ribbon_NewDistributionList_Then_DistributeAll__Saves_Each_Row_s_Excel_Copy_Or_PDF_Into_Its_Folder()
        {
            // No connection: with one, the run needs a licence (the Vba test below).
            _copyPath = Path.Combine(Path.GetTempPath(), $"dist-{Guid.NewGuid():N}.xlsx");
            _pdfPath = Path.ChangeExtension(_copyPath, ".pdf");
            RunDistributionsInTheProgressWindow();
            // The run ends saving the list's workbook: one saved before, as a new one can't be saved without a name.
            _bookPath = Path.Combine(Path.GetTempPath(), $"book-{Guid.NewGuid():N}.xlsx");
            _host.Run("set Sheet1!A1 Revenue", "set Sheet1!B1 5", "set Sheet1!C1 =B1*2", $"save {_bookPath}", "ribbon NewDistributionList",
                $"set 'Distribution List'!A9 {Core.Properties.Resources.DistributionFormatExcelRemoveTalbevia}", $"set 'Distribution List'!B9 {Path.GetFileName(_copyPath)}",
                "set 'Distribution List'!C9 Sheet1", $"set 'Distribution List'!D9 {Path.GetDirectoryName(_copyPath)}",
                $"set 'Distribution List'!A10 {Core.Properties.Resources.DistributionFormatPDF}", $"set 'Distribution List'!B10 {Path.GetFileName(_pdfPath)}",
                "set 'Distribution List'!C10 Sheet1", $"set 'Distribution List'!D10 {Path.GetDirectoryName(_pdfPath)}", "ribbon DistributeAll");
            _host.WaitUntil(() => _messageBox.Invocations.Count + _errorHandler.Invocations.Count > 0, 60);

            _errorHandler.Invocations.Should().BeEmpty();
            _messageBox.Verify(m => m.ShowOrScheduleInfo(Core.Properties.Resources.DistributionCompleted, Core.Properties.Resources.DistributionSuccesful));
            _host.Run($"open {_copyPath}");
            var cells = _host.Application.OpenWorkbooks.Single(w => w.FullName == _copyPath).SheetList.Single(s => s.Name == "Sheet1");
            cells.GetCell(1, 1).Value.Should().Be("Revenue");
            cells.GetCell(1, 3).Formula.Should().NotBeNull("only Talbevia formulas are removed");
            File.ReadAllText(_pdfPath).Should().StartWith("%PDF").And.Contain("(Revenue  5  10)", "the PDF row's sheet as shown");

            // A sheet locked with a password the run doesn't know stops the next run (alerts off: nobody is asked), and the
            // workbook's structure, unprotected for the run, is protected again.
            _host.Run("close");
            var book = _host.Application.OpenWorkbooks.Single(w => w.FullName == _bookPath);
            book.Protect();
            book.SheetList.Single(s => s.Name == "Sheet1").Protect("secret");
            _host.Application.DisplayAlerts = false;
            _host.Run("ribbon DistributeAll");
            _host.WaitUntil(() => _errorHandler.Invocations.Count > 0, 60);
            _errorHandler.Verify(h => h.HandleIfNeeded(It.Is<Exception>(e => e.GetBaseException() is FailedToUnprotectWorksheetException), It.IsAny<IntPtr?>()));
            book.ProtectStructure.Should().BeTrue();
        }

        [TestMethod]
        public void Ribbon_InsertFolderPath_With_The_Picker_Then_DistributeSelectedRows__Makes_The_Selected_Row_s_File_In_The_Chosen_Folder()
        {
            // Mono's folder picker lists Desktop's folders, the user's own (Personal) first.
            var chosenFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            _copyPath = Path.Combine(Path.GetTempPath(), $"dist-{Guid.NewGuid():N}.xlsx");
            _pdfPath = Path.Combine(chosenFolder, $"dist-{Guid.NewGuid():N}.pdf");
            RunDistributionsInTheProgressWindow();
            _bookPath = Path.Combine(Path.GetTempPath(), $"book-{Guid.NewGuid():N}.xlsx");
            _host.Run("set Sheet1!A1 Revenue", $"save {_bookPath}", "ribbon NewDistributionList",
                $"set 'Distribution List'!A9 {Core.Properties.Resources.DistributionFormatExcelRemoveTalbevia}", $"set 'Distribution List'!B9 {Path.GetFileName(_copyPath)}",
                "set 'Distribution List'!C9 Sheet1", $"set 'Distribution List'!D9 {Path.GetDirectoryName(_copyPath)}",
                $"set 'Distribution List'!A10 {Core.Properties.Resources.DistributionFormatPDF}", $"set 'Distribution List'!B10 {Path.GetFileName(_pdfPath)}",
                "set 'Distribution List'!C10 Sheet1");

            _host.Application.get_Range("'Distribution List'!D10").Select();
            AnswerFolderPickerWithItsFirstFolder();
            _host.Run("ribbon InsertFolderPath");
            _host.Run("print 'Distribution List'!D10");
            _host.Printed().Last().Should().Be(chosenFolder);

            _host.Run("ribbon DistributeSelectedRows");
            _host.WaitUntil(() => _messageBox.Invocations.Count + _errorHandler.Invocations.Count > 0, 60);

            _errorHandler.Invocations.Should().BeEmpty();
            _messageBox.Verify(m => m.ShowOrScheduleInfo(Core.Properties.Resources.DistributionCompleted, Core.Properties.Resources.DistributionSuccesful));
            File.ReadAllText(_pdfPath).Should().StartWith("%PDF").And.Contain("(Revenue)");
            File.Exists(_copyPath).Should().BeFalse("only the selected row is distributed");
        }

        [TestMethod]
        public void Vba_RunDistributionList__Of_A_Workbook_With_A_Connection__Refused_Without_A_Licence__Nothing_Written()
        {
            // The list's workbook saved first, then signed in (connections are kept by workbook name).
            _bookPath = Path.Combine(Path.GetTempPath(), $"book-{Guid.NewGuid():N}.xlsx");
            _host.Run($"save {_bookPath}");
            SignIn();
            _copyPath = Path.Combine(Path.GetTempPath(), $"dist-{Guid.NewGuid():N}.xlsx");
            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")", "ribbon NewDistributionList",
                $"set 'Distribution List'!A9 {Core.Properties.Resources.DistributionFormatExcelRemoveTalbevia}", $"set 'Distribution List'!B9 {Path.GetFileName(_copyPath)}",
                "set 'Distribution List'!C9 Sheet1", $"set 'Distribution List'!D9 {Path.GetDirectoryName(_copyPath)}", "vba RunDistributionList \"Distribution List\"");
            _host.WaitUntil(() => _errorHandler.Invocations.Count > 0, 60);

            // The licence server (an .example name) can't be reached: no licence, no distribution.
            _errorHandler.Verify(h => h.HandleIfNeeded(It.IsAny<Core.Licensing.LicenseLoadException>(), It.IsAny<IntPtr?>()));
            _progressWindow.Verify(p => p.ExecuteAsync(It.IsAny<Func<IReportProgress, Task>>(), It.IsAny<bool>()), Times.Never);
            File.Exists(_copyPath).Should().BeFalse();
        }

        private void SignIn()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = _host.SignInAsync(connection).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The ribbon's refresh runs on after its click returns: the cell is printed (Excel's main
        /// thread running between commands) until it shows the value or ten seconds pass.
        /// </summary>
        private string RunUntilPrinted(string command, string address, string expected)
        {
            _host.Run(command);
            _host.WaitUntil(() =>
            {
                _host.Run($"print {address}");
                return _host.Printed().Last() == expected;
            });
            return _host.Printed().Last();
        }

        /// <summary>
        /// The progress window runs its work as the window would; each row waits four RTD throttle
        /// intervals (Excel's 2 s by default) for the functions to return, here 100 ms.
        /// </summary>
        private void RunDistributionsInTheProgressWindow()
        {
            _progressWindow.Setup(p => p.ExecuteAsync(It.IsAny<Func<IReportProgress, Task>>(), It.IsAny<bool>()))
                .Returns<Func<IReportProgress, Task>, bool>(async (work, _) => { await work(Mock.Of<IReportProgress>()); return true; });
            _host.Application.RTD.ThrottleInterval = 100;
        }

        /// <summary>
        /// The next folder picker (Windows Forms', on Excel's main thread) answered as a user would:
        /// once it is open, the first folder under its root selected and OK clicked.
        /// </summary>
        private static void AnswerFolderPickerWithItsFirstFolder()
        {
            EventHandler answer = null;
            answer = (sender, e) =>
            {
                var picker = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Modal);
                if (picker == null) return;
                System.Windows.Forms.Application.Idle -= answer;
                var folders = picker.Controls.OfType<System.Windows.Forms.TreeView>().Single();
                folders.SelectedNode = folders.Nodes[0].Nodes[0];
                picker.AcceptButton.PerformClick();
            };
            System.Windows.Forms.Application.Idle += answer;
        }

        private void WaitForCalculationsToSettle() =>
            _host.WaitUntil(() => !_container.Resolve<IIsCalculationInProgressObservable>().CurrentIsCalculationInProgress);
    }
}
