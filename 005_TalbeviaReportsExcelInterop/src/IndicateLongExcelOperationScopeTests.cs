using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Moq.Sequences;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class IndicateLongExcelOperationScopeTests : AutoMockingTestsBase
    {
        private const string _workbookName = "workbook-name";
        private readonly Mock<global::Microsoft.Office.Interop.Excel.Application> _application;
        private readonly Mock<Talbevia.Reports.ExcelInterop.Concurrency.IMainThreadAssert> _mainThreadAssert;
        private readonly Mock<IIsWorkbookOpen> _isWorkbookOpen;
        private readonly Mock<IActivate> _activate;

        public IndicateLongExcelOperationScopeTests()
        {
            // One shared application mock lets every test stub the getter it cares about and
            // verify setters on the same object the scope received.
            _application = new Mock<global::Microsoft.Office.Interop.Excel.Application>();
            Mocker.Mock<IGetExcelApplication>()
                .SetupGet(x => x.Application)
                .Returns(_application.Object);
            // The immediate awaiter makes the scope's switch into macro context complete
            // synchronously, so dispose runs to the end without a real Excel message loop.
            Mocker.Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());
            _mainThreadAssert = Mocker.Mock<IMainThreadAssert>();
            _isWorkbookOpen = Mocker.Mock<IIsWorkbookOpen>();
            _activate = Mocker.Mock<IActivate>();
        }

        [TestMethod]
        public async Task When_Old_Screen_Updating_Was_True_Disables_It_Upon_Construction_And_Resets_Back_Upon_Dispose()
        {
            // arrange
            _application.SetupGet(x => x.ScreenUpdating)
                .Returns(true);
            // Constructing the scope is what pauses screen updating, so the setter check runs
            // before any dispose call.
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            _application.VerifySet(x => x.ScreenUpdating = false, Times.Once);
            // Resetting clears the recorded setter calls, so the assertion after dispose sees only
            // the restore and not the earlier pause.
            _application.Reset();

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.ScreenUpdating = true, Times.Once);
        }

        /// <summary>
        /// When the feature is already off the scope must leave it alone on both ends, or dispose
        /// would switch on something the caller had turned off.
        /// </summary>
        [TestMethod]
        public async Task When_Old_Screen_Updating_Was_Already_False_Does_Not_Touch_It()
        {
            // arrange
            _application.SetupGet(x => x.ScreenUpdating)
                .Returns(false);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            // Any value is matched, so neither a redundant false nor a later true may be written.
            _application.VerifySet(x => x.ScreenUpdating = It.IsAny<bool>(), Times.Never);

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.ScreenUpdating = It.IsAny<bool>(), Times.Never);
        }

        [TestMethod]
        public async Task When_Old_Cursor_Was_Not_Wait_Cursor_Sets_It_To_Wait_Upon_Construction_And_Resets_Back_Upon_Dispose()
        {
            // arrange
            XlMousePointer initialCursor = XlMousePointer.xlIBeam;
            // The initial cursor is a non-wait value so the test can check that dispose writes
            // back exactly what was read, not some default.
            _application.SetupGet(x => x.Cursor)
                .Returns(initialCursor);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            _application.VerifySet(x => x.Cursor = XlMousePointer.xlWait, Times.Once);
            _application.Reset();

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.Cursor = initialCursor, Times.Once);
        }

        /// <summary>
        /// An existing wait cursor counts as already indicated; writing it back on dispose could
        /// override an outer scope that still needs it.
        /// </summary>
        [TestMethod]
        public async Task When_Old_Cursor_Was_Already_A_Wait_Cursor_Does_Not_Touch_It()
        {
            // arrange
            _application.SetupGet(x => x.Cursor)
                .Returns(XlMousePointer.xlWait);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            _application.VerifySet(x => x.Cursor = It.IsAny<XlMousePointer>(), Times.Never);

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.Cursor = It.IsAny<XlMousePointer>(), Times.Never);
        }

        [TestMethod]
        public async Task When_Old_Interactive_Was_True_Sets_It_To_False_Upon_Construction_And_Resets_Back_Upon_Dispose()
        {
            // arrange
            _application.SetupGet(x => x.Interactive)
                .Returns(true);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            _application.VerifySet(x => x.Interactive = false, Times.Once);
            _application.Reset();

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.Interactive = true, Times.Once);
        }

        [TestMethod]
        public async Task When_Old_Interactive_Was_False_Does_Not_Change_It()
        {
            // arrange
            _application.SetupGet(x => x.Interactive)
                .Returns(false);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            _application.VerifySet(x => x.Interactive = It.IsAny<bool>(), Times.Never);

            // act
            await sut.DisposeAsync();

            // assert
            _application.VerifySet(x => x.Interactive = It.IsAny<bool>(), Times.Never);
        }

        [TestMethod]
        public async Task When_Desired_Workbook_To_Activate_Is_Present_Upon_Restoring_Interactivity_Overrides_Delayed_Old_Workbook_Reactivation_Bug()
        {
            // arrange
            // This is a really weird bug in Excel that triggers only sometimes:
            // 1) Activate Workbook A
            // 2) Interactive = false
            // 3) Open Workbook B
            // 4) Interactive = true
            // Excel then seems to internally "pause" for 1 second, and then activate Workbooke A.
            //
            // Those are the steps to reproduce manually, which seems to lead to this bug triggering.
            // In my case, the scenario was this:
            // 1) Open Workbook A (at this point, Workbook A is the active Workbook)
            // 2) Interactive = false
            // 3) Open Workbook B (at this point, Workbook B is the active Workbork)
            // 4) Refresh All (at this point it's evident that sometimes it's not the Workbob B that's getting refreshed, but Workbook A)
            //
            // We work around it by obtaining and reactivating the desired Workbook B immediately upon restoring Interactivity.
            _application.SetupGet(x => x.Interactive)
                .Returns(true);
            // The workbook raised in the activate event has a different name from the desired one,
            // mimicking Excel switching back to the earlier workbook.
            Mock<Workbook> currentWorkbookMock = new Mock<Workbook>();
            currentWorkbookMock.SetupGet(x => x.Name)
                .Returns("another-workbook");
            Mock<Workbook> desiredWorkbookToActivateMock = new Mock<Workbook>();
            desiredWorkbookToActivateMock.SetupGet(x => x.Name)
                .Returns(_workbookName);
            // The desired workbook is reported open by name, which is the condition under which
            // the scope reactivates it.
            _isWorkbookOpen.Setup(x => x.IsOpen(_workbookName))
                .Returns(true);
            IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();
            sut.WorkbookToActivate = desiredWorkbookToActivateMock.Object;

            // act
            await sut.DisposeAsync();
            // The event is raised only after dispose has finished, so the reactivation must be
            // wired to run when the late activation arrives, not just during dispose.
            _application.Raise(x => x.WorkbookActivate += null, currentWorkbookMock.Object);

            // assert
            // *After* WorkbookA was delayed-activated, we immediately also reactivate the old Workbook.
            _activate.VerifyOnce(x => x.TryActivate(desiredWorkbookToActivateMock.Object));
        }

        /// <summary>
        /// The await using form runs dispose at the end, so the check covers creation followed by a
        /// full dispose.
        /// </summary>
        [TestMethod]
        public async Task Asserts_Main_Thread_Upon_Creation()
        {
            // arrange
            await using IndicateLongExcelOperationScope sut = Mocker.Create<IndicateLongExcelOperationScope>();

            // assert
            _mainThreadAssert.VerifyOnce(x => x.EnsureThreadIsMain());
        }
    }
}
