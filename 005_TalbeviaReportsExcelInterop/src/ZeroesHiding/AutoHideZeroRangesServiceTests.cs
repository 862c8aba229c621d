/*
 * Unit tests for hiding zero rows and columns through named ranges. They cover marking a range for
 * auto-hide under a rows or columns name, deleting those names on a worksheet, and passing every
 * such name in the active workbook to IHideZeroRanges. The constructor wires loose Autofac mocks
 * for the workbook lookup, name lookup, hiding, digest and macro-context collaborators. Each test
 * then builds a fresh AutoHideZeroRangesProcessor from that container, and once an
 * AutoHideZeroRangesService too. The digest tests fix the rule that in Forbid mode a range with an
 * unchanged digest is hidden once, while Allow mode, a changed digest or a failed hiding leads to
 * another call.
 */
using System;
using System.Runtime.InteropServices;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.Reactive.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using XlNameSpace = Microsoft.Office.Interop.Excel;
using static Talbevia.Reports.Core.Tests.MockExtensionsForTests;


namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    /// <summary>
    /// Tests share one auto-mocking container per test instance, so every collaborator set up in
    /// the constructor is the one the created processor receives.
    /// </summary>
    [TestClass]
    public class AutoHideZeroRangesServiceTests : AutoMockingTestsBase
    {
        /// <summary>
        /// Plain Moq object returned as the active workbook, so the FindAll setups can match the
        /// exact instance the processor passes in.
        /// </summary>
        private readonly Workbook _activeWorkbook;
        /// <summary>
        /// Kept so tests can verify that a new name is added when none exists yet.
        /// </summary>
        readonly Mock<IAddNamedReferenceToRange> _addNamedReferenceToRangeMock;
        /// <summary>
        /// Central lookup mock: each test decides which names exist on a worksheet or in the
        /// workbook.
        /// </summary>
        readonly Mock<IFindName> _findNamedRangeMock;
        /// <summary>
        /// Receives one ProcessAsync call per range to hide; the tests count these calls.
        /// </summary>
        readonly Mock<IHideZeroRanges> _hideZeroRangesMock;
        private readonly Mock<ISpecializeComException> _specializeComExceptionMock;
        /// <summary>
        /// Returns the value the processor compares between runs to decide whether an unchanged
        /// range may be skipped.
        /// </summary>
        readonly Mock<IGetRangeDigest> _getRangeDigestMock;

        /// <summary>
        /// Loose behavior means any call without a setup returns a default instead of throwing, so
        /// each test only configures what it checks.
        /// </summary>
        public AutoHideZeroRangesServiceTests() : base(null, MockBehavior.Loose)
        {

            // Gives the Calculated getter a mock instead of null, so creating the processor or
            // service does not fail on it.
            Mocker.Mock<ISafeExcelCalculatedObservable>().GetterReturnsMock(x => x.Calculated);
            _activeWorkbook = Mock.Of<Workbook>();
            Mocker.Mock<IGetActiveWorkbook>()
                  .Setup(x => x.FindActiveWorkbook())
                  .Returns(_activeWorkbook);
            _addNamedReferenceToRangeMock = Mocker.Mock<IAddNamedReferenceToRange>();
            // Registered without setups, so the processor gets a loose mock that returns defaults.
            Mocker.Mock<IGetRangeUnion>();
            _findNamedRangeMock = Mocker.Mock<IFindName>();
            _hideZeroRangesMock = Mocker.Mock<IHideZeroRanges>();
            _specializeComExceptionMock = Mocker.Mock<ISpecializeComException>();
            _getRangeDigestMock = Mocker.Mock<IGetRangeDigest>();
            // Every processor awaits YieldAsync; returning an ImmediateAwaiter lets the tests
            // await processing without an Excel macro context.
            Mocker.Mock<ISwitchToMacroContext>()
                  .Setup(x => x.YieldAsync())
                  .Returns(new ImmediateAwaiter());
        }

        [TestMethod]
        public void MarkForAutoHiding_When_Relevant_Auto_Hide_Range_Does_Not_Exist_Yet_Creates_It()
        {
            var rangeMock = new Mock<Range>();

            rangeMock.GetterReturnsMock(x => x.Worksheet);

            // A null result is how the lookup reports that the worksheet has no rows name yet.
            _findNamedRangeMock.Setup(x => x.FindSingleWorksheetScoped(rangeMock.Object.Worksheet, "TalbeviaAutoHideZeroRows"))
                               .Returns((Name)null);

            Mocker.Create<AutoHideZeroRangesProcessor>().MarkAsAutoHideUnhide(rangeMock.Object, RowsOrColumnsOrientation.Rows);

            // Orientation Rows must select the rows name, and the new name must be added on the
            // range's own worksheet.
            _addNamedReferenceToRangeMock.VerifyOnce(x => x.AddToOwnWorksheet(rangeMock.Object, "TalbeviaAutoHideZeroRows"));
        }

        [TestMethod]
        public void MarkForAutoHiding__When_Relevant_Auto_Hide_Range_Already_Exists__Replaces_It()
        {
            var rangeMock = new Mock<Range>();

            rangeMock.GetterReturnsMock(x => x.Worksheet);

            // Here the lookup finds a name, and the test keeps its mock so it can check how the
            // name is updated.
            var existingNameMock = _findNamedRangeMock.Setup(x => x.FindSingleWorksheetScoped(rangeMock.Object.Worksheet, "TalbeviaAutoHideZeroRows"))
                                             .ReturnsNullableMock();

            existingNameMock.GetterReturnsMock(x => x.RefersToRange);

            Mocker.Create<AutoHideZeroRangesProcessor>().MarkAsAutoHideUnhide(rangeMock.Object, RowsOrColumnsOrientation.Rows);

            // An existing name is repointed by assigning RefersTo exactly once, instead of adding
            // a second name.
            existingNameMock.VerifySet(x => x.RefersTo = rangeMock.Object, Times.Once());
        }

        [TestMethod]
        public void RemoveAutoHideRangesOnWorksheet_Removes_All_Auto_Hide_Ranges_On_Worksheet()
        {
            var worksheetMock = new Mock<Worksheet>();
            var firstAutoHideRangeMock = new Mock<Name>();
            var secondAutoHideRangeMock = new Mock<Name>();

            // Moq compares array arguments element by element, so the processor must ask for both
            // names, rows first, for this setup to match.
            _findNamedRangeMock.Setup(x => x.FindAllWorksheetScoped(worksheetMock.Object, new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] { firstAutoHideRangeMock.Object, secondAutoHideRangeMock.Object });

            Mocker.Create<AutoHideZeroRangesProcessor>().ForgetAutoHideRangesOnWorksheet(worksheetMock.Object);

            // Every name found on the worksheet is deleted, not only the first.
            firstAutoHideRangeMock.VerifyOnce(x => x.Delete());
            secondAutoHideRangeMock.VerifyOnce(x => x.Delete());
        }

        [TestMethod]
        public async Task ProcessAutoHideRangesInActiveWorkbook_Processes_All_Auto_Hide_Ranges_In_Active_Workbook()
        {
            var firstNameMock = new Mock<Name>();
            var secondNameMock = new Mock<Name>();
            var thirdNameMock = new Mock<Name>();
            // Three names come back, two on one sheet and one on another, to show that names are
            // handled one by one and not per sheet.
            _findNamedRangeMock.Setup(x => x.FindAll(_activeWorkbook, new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] {
                                                    firstNameMock.Object,
                                                    secondNameMock.Object,
                                                    thirdNameMock.Object,
                               });

            // Names carry a sheet prefix before the exclamation mark; the suffix picks the
            // orientation: the first is Rows, the second Columns, the third Rows again.
            firstNameMock.SetupGet(x => x.Name)
                              .Returns("WorksheetName!TalbeviaAutoHideZeroRows");
            secondNameMock.SetupGet(x => x.Name)
                              .Returns("WorksheetName!TalbeviaAutoHideZeroColumns");
            thirdNameMock.SetupGet(x => x.Name)
                              .Returns("AnotherWorksheetName!TalbeviaAutoHideZeroRows");

            // Each range reports its own worksheet name, matching the prefix of its name.
            var firstRangeMock = firstNameMock.GetterReturnsMock(x => x.RefersToRange);
            firstRangeMock.GetterReturnsMock(x => x.Worksheet)
                                     .SetupGet(x => x.Name)
                                     .Returns("WorksheetName");
            var secondRangeMock = secondNameMock.GetterReturnsMock(x => x.RefersToRange);
            secondRangeMock.GetterReturnsMock(x => x.Worksheet)
                                      .SetupGet(x => x.Name)
                                      .Returns("WorksheetName");
            var thirdRangeMock = thirdNameMock.GetterReturnsMock(x => x.RefersToRange);
            thirdRangeMock.GetterReturnsMock(x => x.Worksheet)
                                     .SetupGet(x => x.Name)
                                     .Returns("AnotherWorksheetName");


            await Mocker.Create<AutoHideZeroRangesProcessor>().ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow);

            // The third argument is null because the call at 138 passes no cancellation token.
            _hideZeroRangesMock.VerifyOnce(x => x.ProcessAsync(firstRangeMock.Object, RowsOrColumnsOrientation.Rows, null));
            _hideZeroRangesMock.VerifyOnce(x => x.ProcessAsync(secondRangeMock.Object, RowsOrColumnsOrientation.Columns, null));
            _hideZeroRangesMock.VerifyOnce(x => x.ProcessAsync(thirdRangeMock.Object, RowsOrColumnsOrientation.Rows, null));
        }

        [TestMethod]
        public async Task ProcessAutoHideRangesInActiveWorkbook_When_Repeated_Processing_Allowed_Processes_Range_Every_Time_Even_If_Its_Digest_Did_Not_Change()
        {
            var nameMock = new Mock<Name>();
            _findNamedRangeMock.Setup(x => x.FindAll(_activeWorkbook, new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] { nameMock.Object });
            nameMock.SetupGet(x => x.Name)
                    .Returns("WorksheetName!TalbeviaAutoHideZeroRows");
            var rangeMock = nameMock.GetterReturnsMock(x => x.RefersToRange);
            rangeMock.GetterReturnsMock(x => x.Worksheet)
                     .SetupGet(x => x.Name)
                     .Returns("WorksheetName");
            // A constant digest of 42 on both runs shows that Allow mode ignores the digest.
            _getRangeDigestMock.Setup(x => x.GetRangeDigest(rangeMock.Object))
                               .Returns(42);
            var service = Mocker.Create<AutoHideZeroRangesProcessor>();

            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow);
            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow);

            // Same instance, same digest, two runs: Allow gives two calls.
            _hideZeroRangesMock.Verify(x => x.ProcessAsync(rangeMock.Object, RowsOrColumnsOrientation.Rows, null), Times.Exactly(2));
        }

        [TestMethod]
        public async Task ProcessAutoHideRangesInActiveWorkbook_When_Repeated_Processing_Forbidden_Processes_Range_Only_Once_If_Its_Digest_Does_Not_Change__Again_After_Its_Hiding_Failed()
        {
            var nameMock = new Mock<Name>();
            _findNamedRangeMock.Setup(x => x.FindAll(_activeWorkbook, new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] { nameMock.Object });
            nameMock.SetupGet(x => x.Name)
                    .Returns("WorksheetName!TalbeviaAutoHideZeroRows");
            var rangeMock = nameMock.GetterReturnsMock(x => x.RefersToRange);
            rangeMock.GetterReturnsMock(x => x.Worksheet)
                     .SetupGet(x => x.Name)
                     .Returns("WorksheetName");
            _getRangeDigestMock.Setup(x => x.GetRangeDigest(rangeMock.Object))
                               .Returns(42);
            var service = Mocker.Create<AutoHideZeroRangesProcessor>();

            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid);
            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid);

            // With Forbid and the digest still 42, the second run is skipped, leaving one call.
            _hideZeroRangesMock.Verify(x => x.ProcessAsync(rangeMock.Object, RowsOrColumnsOrientation.Rows, null), Times.Exactly(1));

            // A hiding that is cancelled, as a later calculation does, leaves the range to be hidden
            // on the next run, by a new processor and by the Reports add-in's own service alike.
            _hideZeroRangesMock.SetupSequence(x => x.ProcessAsync(rangeMock.Object, RowsOrColumnsOrientation.Rows, null))
                               .ThrowsAsync(new OperationCanceledException())
                               .Returns(Task.CompletedTask)
                               .ThrowsAsync(new OperationCanceledException())
                               .Returns(Task.CompletedTask);
            // Both types take the mode and an optional nullable token, so one Func of that shape
            // can drive each in turn.
            var processor = Mocker.Create<AutoHideZeroRangesProcessor>();
            var reportsService = Mocker.Create<AutoHideZeroRangesService>();
            foreach (var process in new Func<HideZeroRangesSameRangeRepeatedProcessingMode, CancellationToken?, Task>[] { processor.ProcessAutoHideRangesInActiveWorkbookAsync, reportsService.ProcessAutoHideRangesInActiveWorkbookAsync })
            {
                // The cancellation reaches the caller wrapped in an AggregateException rather than
                // as an OperationCanceledException.
                await process.Invoking(p => p(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid, null)).Should().ThrowAsync<AggregateException>();
                await process(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid, null);
            }

            // Count traced: one call from the Forbid runs above, then each of the four loop calls
            // reaches ProcessAsync (throw, succeed, throw, succeed), making five; so each call
            // after a failed one processed the range again though its digest stayed 42.
            _hideZeroRangesMock.Verify(x => x.ProcessAsync(rangeMock.Object, RowsOrColumnsOrientation.Rows, null), Times.Exactly(5));
        }


        [TestMethod]
        public async Task ProcessAutoHideRangesInActiveWorkbook_When_Repeated_Processing_Forbidden_Processes_Range_Again_After_Its_Digest_Changed()
        {
            var nameMock = new Mock<Name>();
            _findNamedRangeMock.Setup(x => x.FindAll(_activeWorkbook, new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] { nameMock.Object });
            nameMock.SetupGet(x => x.Name)
                    .Returns("WorksheetName!TalbeviaAutoHideZeroRows");
            var rangeMock = nameMock.GetterReturnsMock(x => x.RefersToRange);
            rangeMock.GetterReturnsMock(x => x.Worksheet)
                     .SetupGet(x => x.Name)
                     .Returns("WorksheetName");
            // The digest changes from 42 on the first run to 43 on the second, so Forbid mode must
            // not skip the second run.
            _getRangeDigestMock.SetupSequence(x => x.GetRangeDigest(rangeMock.Object))
                               .Returns(42)
                               .Returns(43);
            var service = Mocker.Create<AutoHideZeroRangesProcessor>();

            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid);
            await service.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Forbid);

            // Two calls: a changed digest lifts the Forbid skip.
            _hideZeroRangesMock.Verify(x => x.ProcessAsync(rangeMock.Object, RowsOrColumnsOrientation.Rows, null), Times.Exactly(2));
        }

        [TestMethod]
        public async Task ProcessAutoHideRangesInActiveWorkbook_When_Named_Range_RefersToRange_Property_Throws_Name_Not_Found_Exception_Deletes_Named_Range()
        {
            var nameMock = new Mock<Name>();
            _findNamedRangeMock.Setup(x => x.FindAll(_activeWorkbook,
                                                     new string[] { "TalbeviaAutoHideZeroRows", "TalbeviaAutoHideZeroColumns" }))
                               .Returns(new Name[] { nameMock.Object });
            // Reading RefersToRange fails with a COMException, which the specializer below turns
            // into a NameNotFoundComException.
            nameMock.Setup(x => x.RefersToRange)
                    .Throws(new COMException("Name not found", unchecked((int)0x800A03EC)));
            Mocker.Mock<ISpecializeComException>()
                  .Setup(x => x.Specialize(It.IsAny<COMException>()))
                  .Returns(new NameNotFoundComException());
            nameMock.Setup(x => x.Delete());

            await Mocker.Create<AutoHideZeroRangesProcessor>()
                        .ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow);

            // The processor must treat a name whose range cannot be found as stale and delete it
            // once, instead of failing the whole run.
            nameMock.VerifyOnce(x => x.Delete());
        }
    }
}
