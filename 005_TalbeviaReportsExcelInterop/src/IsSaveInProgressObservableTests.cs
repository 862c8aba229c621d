/*
 * Verifies that IsSaveInProgressObservable turns workbook save events raised on a mocked Excel
 * Application into a boolean stream that starts false. It also checks that disposing the service
 * ends both that stream and the current value. Events are scheduled on the test scheduler, and the
 * recorded messages are compared exactly.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Tests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class IsSaveInProgressObservableTests : AutoMockingReactiveTestsBase
    {
        private readonly Mock<Application> _applicationMock;
        private readonly IsSaveInProgressObservable _service;

        public IsSaveInProgressObservableTests()
        {
            // Keeps the Application mock handed out through IGetExcelApplication so the tests can
            // raise WorkbookBeforeSave and WorkbookAfterSave on it. The service is created only
            // after this setup.
            _applicationMock = Mocker.Mock<IGetExcelApplication>().GetterReturnsMock(x => x.Application);
            _service = Mocker.Create<IsSaveInProgressObservable>();
        }

        [TestMethod]
        public void Current_Save_In_Progress_Returns_False_After_Dispose()
        {
            _service.Dispose();
            _service.CurrentIsSaveInProgress.Should().Be(false);
        }

        [TestMethod]
        public void Indicates_Whether_Save_Is_In_Progress_With_Default_False()
        {
            // The argument arrays match the parameter counts of the events' delegates: three for
            // WorkbookBeforeSave, two for WorkbookAfterSave.
            TestScheduler.Schedule(TimeSpan.FromTicks(100), () => _applicationMock.Raise(x => x.WorkbookBeforeSave += null, new object[3]));
            TestScheduler.Schedule(TimeSpan.FromTicks(150), () => _applicationMock.Raise(x => x.WorkbookBeforeSave += null, new object[3]));
            TestScheduler.Schedule(TimeSpan.FromTicks(200), () => _applicationMock.Raise(x => x.WorkbookAfterSave += null, new object[2]));
            TestScheduler.Schedule(TimeSpan.FromTicks(250), () => _applicationMock.Raise(x => x.WorkbookAfterSave += null, new object[2]));
            TestScheduler.Schedule(TimeSpan.FromTicks(300), () => _service.Dispose());
            TestScheduler.Schedule(TimeSpan.FromTicks(400), () => _applicationMock.Raise(x => x.WorkbookBeforeSave += null, new object[3]));

            // Expected trace: false on subscription at tick 1, then true at 100. The repeated
            // before-save at 150 and after-save at 250 add nothing. The before-save at 400, after
            // disposal at 300, emits nothing.
            var result = TestScheduler.Start(() => _service.IsSaveInProgress, 1, 1, 500);

            ReactiveAssert.AreElementsEqual(
                new[]
                {
                    OnNext(1, false),
                    OnNext(100, true),
                    OnNext(200, false),
                },
                result.Messages);
        }
    }
}
