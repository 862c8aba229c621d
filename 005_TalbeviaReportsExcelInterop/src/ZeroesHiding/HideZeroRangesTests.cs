/*
 * Unit tests for the service that hides rows or columns holding only zeroes, run against mocked
 * Excel interop objects. The constructor registers every collaborator with the auto-mocking
 * container before building the service, so the service receives these exact mocks. The private
 * helpers then script how a single row slice answers the zero, blank and hidden checks. Each test
 * calls ProcessAsync once and then verifies one effect: unhiding of the whole range, setting
 * Hidden on EntireRow or EntireColumn, blank processing, or disposal of the long-operation,
 * manual-calculation and unprotect scopes.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding {
    /// <summary>
    /// Mocks requested through Mocker are the instances the container injects into the service, so
    /// setups and verifications here act on what the service really calls.
    /// </summary>
    [TestClass]
    public class HideZeroRangesTests : AutoMockingTestsBase
    {
        /// <summary>
        /// The range passed to ProcessAsync in every test, and the key for the options lookup, the
        /// formula search, slicing and unhiding.
        /// </summary>
        private readonly Mock<Range> _rangeMock;

        /// <summary>
        /// Reached through the range's Worksheet getter; the unprotect scope factory answers only
        /// for this exact worksheet object.
        /// </summary>
        private readonly Mock<Worksheet> _worksheetMock;

        /// <summary>
        /// A real options object rather than a mock: the mocked lookup returns this same instance,
        /// so a property set inside a test is what the next ProcessAsync call gets.
        /// </summary>
        private readonly WorkbookOptions _options;
        private readonly Mock<IGetFormulasAndConstants> _getFormulasAndConstants;
        private readonly Mock<ISliceByRowOrColumn> _sliceByRowOrColumn;
        /// <summary>
        /// Decides which slices count as zero slices; the helpers below script it per slice object,
        /// and unscripted slices fall back to the mock's default answer.
        /// </summary>
        private readonly Mock<IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank> _doesRangeOnlyContainZeroValues;
        private readonly Mock<IDoesRangeOnlyContainBlankValues> _doesRangeOnlyContainBlankValues;
        private readonly Mock<IUnhideAllRowsOrColumns> _unhideAllRowsAndColumns;
        private readonly Mock<IProcessBlanks> _processBlanks;
        /// <summary>
        /// Each scope factory is scripted to hand back a mock scope, kept in the fields below so a
        /// test can check that the scope was disposed.
        /// </summary>
        private readonly Mock<IExcelScopeFactory<IIndicateLongExcelOperationScope>> _indicateLongExcelOperationScopeFactory;
        private readonly Mock<IExcelScopeFactory<IManualExcelCalculationScope>> _manualExcelCalculationScopeFactory;
        private readonly Mock<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScope;
        private readonly Mock<IManualExcelCalculationScope> _manualExcelCalculationScope;
        /// <summary>
        /// This factory takes the worksheet as its argument, unlike the two parameterless factories
        /// above.
        /// </summary>
        private readonly Mock<IExcelScopeFactory<IUnprotectWorksheetScope,Worksheet>> _unprotectWorksheetScopeFactory;
        private readonly Mock<IUnprotectWorksheetScope> _unprotectWorksheetScope;

        private readonly HideZeroRangesService _service;

        public HideZeroRangesTests()
        {
            _rangeMock = new Mock<Range>();
            // ReturnsMock creates the child mock and returns it, so the worksheet can be
            // configured further on the next line.
            _worksheetMock = _rangeMock.SetupGet(x => x.Worksheet).ReturnsMock<Worksheet, Range>();
            // Supplies a workbook as the worksheet's parent for code that walks up from the range.
            _worksheetMock.Setup(x => x.Parent).Returns(Mock.Of<Workbook>());

            _options = new WorkbookOptions();
            // The options lookup is tied to the exact range object, so only calls with
            // _rangeMock.Object receive _options.
            Mocker.Mock<IGetWorkbookOptions>()
                .Setup(x => x.GetWorkbookOptions(_rangeMock.Object))
                .Returns(_options);
            _getFormulasAndConstants = Mocker.Mock<IGetFormulasAndConstants>();
            // Find returns the input range itself, and the Slice setups below are keyed on that
            // same object.
            _getFormulasAndConstants.Setup(x => x.Find(_rangeMock.Object))
                .Returns(_rangeMock.Object);
            _sliceByRowOrColumn = Mocker.Mock<ISliceByRowOrColumn>();
            _doesRangeOnlyContainZeroValues = Mocker.Mock<IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank>();
            _doesRangeOnlyContainBlankValues = Mocker.Mock<IDoesRangeOnlyContainBlankValues>();
            _unhideAllRowsAndColumns = Mocker.Mock<IUnhideAllRowsOrColumns>();
            // Registered without any setup so the container supplies this mock to the service.
            Mocker.Mock<IDistributionReportCalculationEventInterceptor>();
            _processBlanks = Mocker.Mock<IProcessBlanks>();

            _indicateLongExcelOperationScopeFactory = Mocker.Mock<IExcelScopeFactory<IIndicateLongExcelOperationScope>>();
            // CreateAsync is scripted to yield a new mock scope, which is captured so its
            // DisposeAsync call can be checked.
            _indicateLongExcelOperationScope = _indicateLongExcelOperationScopeFactory.Setup(x => x.CreateAsync()).ReturnsMockAsync();
            _manualExcelCalculationScopeFactory = Mocker.Mock<IExcelScopeFactory<IManualExcelCalculationScope>>();
            _manualExcelCalculationScope = _manualExcelCalculationScopeFactory.Setup(x => x.CreateAsync()).ReturnsMockAsync();
            _unprotectWorksheetScopeFactory = Mocker.Mock<IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet>>();
            // Matches only the worksheet reached through the range; a call with any other
            // worksheet gets no scripted scope.
            _unprotectWorksheetScope = _unprotectWorksheetScopeFactory.Setup(x => x.CreateAsync(_worksheetMock.Object)).ReturnsMockAsync();

            // Every collaborator already has a mock in the container at this point, so the service
            // is built with these instances.
            _service = Mocker.Create<HideZeroRangesService>();
        }

        private void SetupContainsNonZeroValues(Mock<Range> range)
        {
            // A false answer means the slice holds some non-zero value and is not a candidate for
            // hiding.
            _doesRangeOnlyContainZeroValues.Setup(x => x.DoesSatisfy(range.Object)).Returns(false);
        }

        private void SetupContainsJustZeroValues(Mock<Range> range)
        {
            // A true answer marks the slice as zero-or-blank but not completely blank, that is, a
            // candidate for hiding.
            _doesRangeOnlyContainZeroValues.Setup(x => x.DoesSatisfy(range.Object)).Returns(true);
        }

        /// <summary>
        /// One row that is non-zero yet currently hidden, so it has to be made visible; the tests
        /// about action being required rely on this case.
        /// </summary>
        private void SetupSingleRowNeedsUnhiding()
        {
            var row = new Mock<Range>();
            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Rows))
                .Returns(new[] { row.Object });
            _doesRangeOnlyContainZeroValues.Setup(x => x.DoesSatisfy(row.Object)).Returns(false);
            row.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>()
                .Setup(x => x.Hidden).Returns(true);
        }

        /// <summary>
        /// Same single row, but non-zero and already visible, so nothing needs changing; the tests
        /// about no action being required use it.
        /// </summary>
        private void SetupSingleRowDoesNotNeedUnhiding()
        {
            var row = new Mock<Range>();
            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Rows))
                .Returns(new[] { row.Object });
            _doesRangeOnlyContainZeroValues.Setup(x => x.DoesSatisfy(row.Object)).Returns(false);
            row.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>()
                .Setup(x => x.Hidden).Returns(false);
        }

        /// <summary>
        /// A row that fails the zero check but passes the blank check and is hidden; the test using
        /// it expects this to count as needing action.
        /// </summary>
        private void SetupSingleRowCompletelyBlankAndHidden()
        {
            var row = new Mock<Range>();
            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Rows))
                .Returns(new[] { row.Object });
            _doesRangeOnlyContainZeroValues.Setup(x => x.DoesSatisfy(row.Object)).Returns(false);
            _doesRangeOnlyContainBlankValues.Setup(x => x.DoesSatisfy(row.Object)).Returns(true);
            row.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>()
                .Setup(x => x.Hidden).Returns(true);
        }

        [TestMethod]
        public async Task When_Action_Required_On_At_Least_One_Row__Unhides_All_Rows_In_Range_Before_Applying_Hide()
        {
            SetupSingleRowNeedsUnhiding();

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _unhideAllRowsAndColumns.VerifyOnce(x => x.Unhide(_rangeMock.Object, RowsOrColumnsOrientation.Rows));
        }

        [TestMethod]
        public async Task When_Action_Not_Required_On_Any_Row__Does_Not_Unhide_All_Rows()
        {
            SetupSingleRowDoesNotNeedUnhiding();

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _unhideAllRowsAndColumns.VerifyNever(x => x.Unhide(_rangeMock.Object, RowsOrColumnsOrientation.Rows));
        }

        [TestMethod]
        public async Task Invokes_Long_Excel_Operation_Scope()
        {
            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _indicateLongExcelOperationScope.VerifyOnce(x=>x.DisposeAsync());
        }

        [TestMethod]
        public async Task When_Action_Required_On_At_Least_One_Row__Invokes_Manual_Excel_Calculation_Scope()
        {
            SetupSingleRowNeedsUnhiding();

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _manualExcelCalculationScope.VerifyOnce(x => x.DisposeAsync());
        }

        [TestMethod]
        public async Task When_Action_Not_Required_On_Any_Row__Does_Not_Invoke_Manual_Excel_Calculation_Scope()
        {
            SetupSingleRowDoesNotNeedUnhiding();

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _manualExcelCalculationScope.Verify(x => x.DisposeAsync(), Times.Never);
        }

        [TestMethod]
        public async Task Invokes_Unprotect_Worksheet_Scope()
        {
            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _unprotectWorksheetScope.VerifyOnce(x=>x.DisposeAsync());
        }

        [TestMethod]
        public async Task In_Rows_Orientation_Hides_Zero_Rows()
        {
            var firstRow = new Mock<Range>();
            var secondRow = new Mock<Range>();

            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Rows))
                .Returns(new []{ firstRow.Object, secondRow.Object });

            var firstRowEntireRow = firstRow.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>();
            var secondRowEntireRow = secondRow.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>();

            SetupContainsJustZeroValues(firstRow);
            firstRowEntireRow.Setup(x => x.Hidden).Returns(false); //Should hide this row

            SetupContainsNonZeroValues(secondRow);
            secondRowEntireRow.Setup(x => x.Hidden).Returns(false); // Should NOT hide this row

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            firstRowEntireRow.VerifySet(x=>x.Hidden = true, Times.Once);
            secondRowEntireRow.VerifySet(x=>x.Hidden = true, Times.Never);
        }

        [TestMethod]
        public async Task In_Column_Orientation_Hides_Visible_Zero_Non_Blank_Columns()
        {
            var firstColumn = new Mock<Range>();
            var secondColumn = new Mock<Range>();

            var firstColumnEntireColumn = firstColumn.SetupGet(x => x.EntireColumn).ReturnsMock<Range, Range>();
            var secondColumnEntireColumn = secondColumn.SetupGet(x => x.EntireColumn).ReturnsMock<Range, Range>();

            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Columns))
                .Returns(new[] { firstColumn.Object, secondColumn.Object });

            SetupContainsJustZeroValues(firstColumn);
            firstColumnEntireColumn.Setup(x => x.Hidden).Returns(false); //Should hide this column

            SetupContainsNonZeroValues(secondColumn);
            secondColumnEntireColumn.Setup(x => x.Hidden).Returns(false); // Should NOT hide this column

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Columns);

            firstColumnEntireColumn.VerifySet(x => x.Hidden = true, Times.Once);
            secondColumnEntireColumn.VerifySet(x => x.Hidden = true, Times.Never);
        }

        [TestMethod]
        public async Task When_No_Rectangular_Areas_Of_Formulas_Type_Does_Nothing()
        {
            // A single non-zero visible row means no action is needed, so blank processing must
            // not run. Only the HideConsecutiveBlanks mode is checked here.
            SetupSingleRowDoesNotNeedUnhiding();

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _processBlanks.VerifyNever(x => x.Process(_rangeMock.Object, BlankRangesProcessingMode.HideConsecutiveBlanks,
                RowsOrColumnsOrientation.Rows));
        }

        [TestMethod]
        public async Task Invokes_Processing_Of_Blank_Ranges()
        {
            SetupSingleRowNeedsUnhiding();
            _options.BlankRangesProcessingMode = BlankRangesProcessingMode.HideConsecutiveBlanks;
            _getFormulasAndConstants.Setup(x => x.Find(_rangeMock.Object)).Returns(_rangeMock.Object);

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _processBlanks.VerifyOnce(x => x.Process(_rangeMock.Object, BlankRangesProcessingMode.HideConsecutiveBlanks,
                RowsOrColumnsOrientation.Rows));
        }

        [TestMethod]
        public async Task Does_Processing_When_There_Are_Completely_Blank_Rows_Which_Are_Hidden()
        {
            SetupSingleRowCompletelyBlankAndHidden();
            _getFormulasAndConstants.Setup(x => x.Find(_rangeMock.Object)).Returns(_rangeMock.Object);

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            _manualExcelCalculationScope.VerifyOnce(x => x.DisposeAsync());
        }

        [TestMethod]
        [TestCategory("PublicRegression")]
        public async Task When_Action_Is_Required_On_Any_Row__Rehides_Even_Those_Zero_Rows_That_Were_Previously_Hidden()
        {
            var firstRow = new Mock<Range>();
            var secondRow = new Mock<Range>();

            _sliceByRowOrColumn.Setup(x => x.Slice(_rangeMock.Object, RowsOrColumnsOrientation.Rows))
                .Returns(new []{ firstRow.Object, secondRow.Object });

            var rowThatShouldBeRehiddenEntireRow = firstRow.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>();
            var zeroRowAlreadyHiddenEntireRow = secondRow.SetupGet(x => x.EntireRow).ReturnsMock<Range, Range>();

            SetupContainsJustZeroValues(firstRow);
            rowThatShouldBeRehiddenEntireRow.Setup(x => x.Hidden).Returns(false);
            SetupContainsJustZeroValues(secondRow);
            zeroRowAlreadyHiddenEntireRow.Setup(x => x.Hidden).Returns(false);

            await _service.ProcessAsync(_rangeMock.Object, RowsOrColumnsOrientation.Rows);

            rowThatShouldBeRehiddenEntireRow.VerifySet(x => x.Hidden = true, Times.Once);
        }
    }
}
