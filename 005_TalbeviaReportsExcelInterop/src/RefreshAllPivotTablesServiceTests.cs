/*
 * Unit tests for RefreshAllPivotTablesService, run against a mocked workbook of two worksheets
 * with two pivot tables each. The constructor links the workbook, worksheet and pivot-table mocks.
 * It also registers the macro-context and unprotect-scope mocks with the auto-mocker, which
 * injects them when it creates the service. Each test calls RefreshAsync once, then checks the
 * refreshed tables, the disposed unprotect scopes, or how a COM failure during a refresh is
 * reported.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using It = Moq.It;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class RefreshAllPivotTablesServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext> _switchToMacroContextMock;
        private readonly Mock<IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet>> _unprotectWorksheetScopeFactoryMock;
        private readonly Mock<IUnprotectWorksheetScope> _unprotectWorksheetScopeMock;
        /// <summary>
        /// The workbook, worksheet and pivot-table mocks are built with new Mock rather than
        /// through Mocker. They reach the service only as the RefreshAsync argument and the objects
        /// it navigates to, not as injected dependencies.
        /// </summary>
        private readonly Mock<Workbook> _workbookMock;
        private readonly Mock<Worksheet> _firstWorksheetMock;
        private readonly Mock<Worksheet> _secondWorksheetMock;
        private readonly Mock<PivotTable> _firstWorksheetFirstTableMock;
        private readonly Mock<PivotTable> _firstWorksheetSecondTableMock;
        private readonly Mock<PivotTable> _secondWorksheetFirstTableMock;
        private readonly Mock<PivotTable> _secondWorksheetSecondTableMock;
        private readonly RefreshAllPivotTablesService _service;

        public RefreshAllPivotTablesServiceTests()
        {
            _workbookMock = new Mock<Workbook>();
            _firstWorksheetMock = new Mock<Worksheet>();
            _secondWorksheetMock = new Mock<Worksheet>();
            _firstWorksheetFirstTableMock = new Mock<PivotTable>();
            _firstWorksheetSecondTableMock = new Mock<PivotTable>();
            _secondWorksheetFirstTableMock = new Mock<PivotTable>();
            _secondWorksheetSecondTableMock = new Mock<PivotTable>();

            _switchToMacroContextMock = Mocker.Mock<Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext>();
            
            // YieldAsync is stubbed with ImmediateAwaiter so the service's awaits on it have
            // something to run against under test.
            _switchToMacroContextMock.Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            _unprotectWorksheetScopeFactoryMock = Mocker.Mock<IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet>>();
            // The scope mock returned for any worksheet is kept here, so
            // Unprotects_Every_Worksheet can count its disposals across both worksheets.
            _unprotectWorksheetScopeMock = _unprotectWorksheetScopeFactoryMock.Setup(x => x.CreateAsync(It.IsAny<Worksheet>())).ReturnsMockAsync();

            // GetEnumerator returns the single array enumerator created here, so Worksheets can be
            // walked only once per test. MSTest builds a fresh instance of this class for each
            // test.
            _workbookMock.SetupGet(x => x.Worksheets).ReturnsMock<Sheets, Workbook>()
                .Setup(x => x.GetEnumerator()).Returns(new Worksheet[] { _firstWorksheetMock.Object, _secondWorksheetMock.Object }.GetEnumerator());

            // These setups match only a PivotTables call whose argument is Type.Missing. A call
            // with any other index gets the loose mock's null.
            _firstWorksheetMock.Setup(x => x.PivotTables(Type.Missing)).Returns(new[] { _firstWorksheetFirstTableMock.Object, _firstWorksheetSecondTableMock.Object });
            _secondWorksheetMock.Setup(x => x.PivotTables(Type.Missing)).Returns(new[] { _secondWorksheetFirstTableMock.Object, _secondWorksheetSecondTableMock.Object });

            _service = Mocker.Create<RefreshAllPivotTablesService>();
        }

        [TestMethod]
        public async Task Refreshes_Every_Pivot_Table_On_Every_Worksheet()
        {
            await _service.RefreshAsync(_workbookMock.Object);

            _firstWorksheetFirstTableMock.VerifyOnce(x => x.RefreshTable());
            _firstWorksheetSecondTableMock.VerifyOnce(x => x.RefreshTable());
            _secondWorksheetFirstTableMock.VerifyOnce(x => x.RefreshTable());
            _secondWorksheetSecondTableMock.VerifyOnce(x => x.RefreshTable());
        }

        [TestMethod]
        public async Task Unprotects_Every_Worksheet()
        {
            await _service.RefreshAsync(_workbookMock.Object);

            // Two disposals mean one unprotect scope per worksheet, since the workbook has exactly
            // two.
            _unprotectWorksheetScopeMock.Verify(x => x.DisposeAsync(), Times.Exactly(2));
        }

        [TestMethod]
        public async Task Handles_Com_Exceptions()
        {
            _firstWorksheetMock.SetupGet(x => x.Name).Returns("SheetX");
            _firstWorksheetFirstTableMock.SetupGet(x => x.Name).Returns("PivotTableY");

            var comException = new COMException("BOOM!");
            _firstWorksheetFirstTableMock.Setup(x => x.RefreshTable()).Throws(comException);

            // The COMException must not escape directly; it comes back as
            // TalbeviaExceptionWithoutErrorDetails.
            var exception = await _service.Awaiting(x => x.RefreshAsync(_workbookMock.Object)).Should().ThrowAsync<TalbeviaExceptionWithoutErrorDetails>();
            
            // The resource text takes the pivot table name as its first argument and the worksheet
            // name as its second.
            exception.Which.Message.Should().Be(
                Resources.ProblemRefreshingPivotTableP0OnWorksheetP1.Format("PivotTableY", "SheetX")
            );

            // BeSameAs requires the very COMException instance thrown by RefreshTable to be kept
            // as InnerException.
            exception.Which.InnerException.Should().BeSameAs(comException);
        }
    }
}
