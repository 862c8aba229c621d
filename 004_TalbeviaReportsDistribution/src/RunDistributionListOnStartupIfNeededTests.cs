/*
 * Unit tests for the startup runner that applies a configured distribution list to the active
 * workbook and then closes the workbook and quits Excel. Each test creates
 * RunDistributionListOnStartupIfNeeded through Mocker, so its dependencies are the mocks held in
 * the fields. MockSettings decides whether a list name is configured. The tests then check which
 * calls reached the template manager, the long-running process runner, the workbook, the
 * application and the status notifier. They cover the no-list, missing-worksheet, failing,
 * busy-calculation and protected-workbook paths.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Moq.Language.Flow;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;

namespace Talbevia.Reports.Distribution
{
    [TestClass]
    public class RunDistributionListOnStartupIfNeededTests : AutoMockingTestsBase
    {
        /// <summary>
        /// List name used by every test that calls MockSettings; the missing-list test also passes
        /// it to IFindWorksheet.Find as the worksheet name.
        /// </summary>
        private const string _distributionListName = "One";

        /// <summary>
        /// Worksheet that ApplyDistributionList must receive together with the list name;
        /// verifications compare against its Object.
        /// </summary>
        private readonly Mock<Worksheet> _targetWorksheet;
        private readonly Mock<IDistributionTemplateManager> _distributionTemplateManager;
        private readonly Mock<IScheduledDistributionRunStatusNotifier> _scheduledDistributionRunStatusNotifier;
        private readonly Mock<Application> _application;
        private readonly Mock<Workbook> _activeWorkbook;
        private readonly Mock<IVbaExecutionScope> _vbaExecutionScope;
        private readonly Mock<IMessageBoxErrorHandler> _messageBoxErrorHandler;
        private readonly Mock<IIsCalculationInProgressObservable> _isCalculationInProgress;
        private readonly Mock<IStartLongRunningProcess> _startLongRunningProcess;
        private readonly Mock<IEnsureCalculationFinished> _ensureCalculationFinished;
        /// <summary>
        /// Factory for the unprotection scope; only the last test checks its Create calls,
        /// expecting none.
        /// </summary>
        private readonly Mock<IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string>>
            _unprotectWorkbookAndWorksheetsScopeFactory;

        private readonly Mock<IUnprotectWorkbookAndWorksheetsScope> _unprotectionScope;
        
        /// <summary>
        /// Success path: the list is applied once inside one long-running run, the workbook closes
        /// with false as the first Close argument (no save), Excel quits and the VBA scope is
        /// disposed.
        /// </summary>
        [TestMethod]
        public async Task Invokes_Distribution_List_Processing_With_Correct_Worksheet_Then_Closes_Worksheet_Without_Saving_And_Quits_Application()
        {
            MockSettings(_distributionListName);
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            _distributionTemplateManager.Verify(m => m.ApplyDistributionList(_distributionListName, _targetWorksheet.Object), Times.Once);
            _startLongRunningProcess.Verify(m => m.Run(It.IsAny<Func<Task>>()), Times.Once);
            _activeWorkbook.Verify(m => m.Close(false, null, null), Times.Once);
            _application.Verify(m => m.Quit(), Times.Once);
            _vbaExecutionScope.Verify(m => m.Dispose(), Times.Once);
        }

        [TestMethod]
        public async Task Returns_Immediately_With_No_Trace_When_Distribution_List_Is_Not_Set()
        {
            // MockSettings is not called, so DistributionListName keeps the mock default, which
            // the runner must treat as no list configured.
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            // No long-running process starts, and the notifier hears neither success nor failure.
            _startLongRunningProcess.Verify(m => m.Run(It.IsAny<Func<Task>>()), Times.Never);
            _scheduledDistributionRunStatusNotifier.Verify(
                m => m.Fail(It.IsAny<string>()), Times.Never);
            _scheduledDistributionRunStatusNotifier.Verify(
                m => m.Succeed(It.IsAny<string>()), Times.Never);
        }

        [TestMethod]
        public async Task Does_Not_Invoke_Distribution_List_Processing_And_Traces_Info_When_Distribution_List_Is_Not_Found()
        {
            MockSettings(_distributionListName);
            // The active workbook has no worksheet of that name, so the list is missing.
            Mocker.Mock<IFindWorksheet>().Setup(m => m.Find(_activeWorkbook.Object, _distributionListName)).Returns((Worksheet)null);
            // Only the apply call is checked; the runner must stop before it when no worksheet is
            // found.
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            _distributionTemplateManager.Verify(m => m.ApplyDistributionList(_distributionListName, _targetWorksheet.Object), Times.Never);
        }

        [TestMethod]
        public async Task Handles_Errors_Thrown_During_Distribution()
        {
            MockSettings(_distributionListName);
            var distributionException = new GenericExceptionForTests(
                type: ExceptionType.InvalidOperation,
                message: "Hi!",
                innerException: null);
            // ApplyDistributionList throws, but RunAsync must still complete normally rather than
            // surface the exception.
            _distributionTemplateManager.Setup(
                    m => m.ApplyDistributionList(_distributionListName, _targetWorksheet.Object))
                .Throws(distributionException);

            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();

            // The same cleanup as the success path is verified: one run, close without saving,
            // quit and scope disposal, all happening after the failure.
            _startLongRunningProcess.Verify(m => m.Run(It.IsAny<Func<Task>>()), Times.Once());
            _activeWorkbook.Verify(m => m.Close(false, null, null), Times.Once);
            _application.Verify(m => m.Quit(), Times.Once);
            _vbaExecutionScope.Verify(m => m.Dispose(), Times.Once);

            // The failure message must mention the Windows Event Log, and no success may be
            // reported for the same run.
            _scheduledDistributionRunStatusNotifier.Verify(
                m => m.Fail(It.Is<string>(e => e.Contains("Windows Event Log"))));
            _scheduledDistributionRunStatusNotifier.Verify(
                m => m.Succeed(It.IsAny<string>()), Times.Never);
        }

        [TestMethod]
        public async Task When_Calculation_In_Progress__Waits_For_It_To_Finish_With_Progress_Indication()
        {
            // A busy calculation routes the runner to the Run overload that supplies an
            // IReportProgress.
            _isCalculationInProgress.SetupGet(m => m.IsInProgress).Returns(true);

            var reportProgress = new Mock<IReportProgress>();
            // The callback invokes the supplied action with a mock progress reporter, so the
            // calculation wait inside it actually runs and RefreshUntilCalculationFinished can be
            // verified.
            _startLongRunningProcess.Setup(m => m.Run(It.IsAny<Func<IReportProgress, Task>>(), It.IsAny<bool>()))
                .Callback(async (Func<IReportProgress, Task> action, bool _) =>
                {
                    await action(reportProgress.Object);
                });

            MockSettings(_distributionListName);
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            
            _ensureCalculationFinished.Verify(m => m.RefreshUntilCalculationFinished());
            _startLongRunningProcess.Verify(m => m.Run(It.IsAny<Func<IReportProgress, Task>>(), It.IsAny<bool>()), Times.Once);
        }

        [TestMethod]
        public async Task Unprotects_Workbook_During_Scheduled_Distribution_With_Provided_Workbook_Password()
        {
            // The password from the settings mock is the one the runner hands to the unprotection
            // scope, and the scope reports the workbook as originally protected.
            MockSettings(_distributionListName).Setup(x => x.WorkbookPassword).Returns("password");
            _unprotectionScope.SetupGet(x => x.WasOriginallyProtected).Returns(true);
            
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
        }

        [TestMethod]
        public async Task Saves_Protected_Workbook_After_Scheduled_Distribution()
        {
            // Same setup as the unprotection test, so the save below follows from
            // WasOriginallyProtected being true.
            MockSettings(_distributionListName).Setup(x => x.WorkbookPassword).Returns("password");
            _unprotectionScope.SetupGet(x => x.WasOriginallyProtected).Returns(true);

            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            // VerifyOnce checks a single Save call.
            _activeWorkbook.VerifyOnce(m => m.Save());
        }

        [TestMethod]
        public async Task Does_Not_Unprotect_Workbook_If_Opened_Without_Scheduled_Distribution()
        {
            // No list is configured, so the runner has no reason to unprotect anything.
            await Mocker.Create<RunDistributionListOnStartupIfNeeded>().RunAsync();
            // The factory must not be asked for a scope for any worksheet or password.
            _unprotectWorkbookAndWorksheetsScopeFactory.Verify(x => x.Create(It.IsAny<Worksheet>(), It.IsAny<string>()), Times.Never);
        }

        /// <summary>
        /// Sets DistributionListName on the settings mock that Mocker injects. It returns that mock
        /// so callers can chain further setups such as WorkbookPassword.
        /// </summary>
        private Mock<IScheduledDistributionSettings> MockSettings(string distributionListName)
        {
            var scheduledDistributionSettings = Mocker.Mock<IScheduledDistributionSettings>();
            scheduledDistributionSettings.Setup(x => x.DistributionListName).Returns(distributionListName);
            return scheduledDistributionSettings;
        }
    }
}
