/*
 * Unit tests for DeleteCreatedWorksheetsScope, built on an auto-mocking base whose Mocker supplies
 * each dependency as a mock. The constructor stubs the macro-context switch and makes each of the
 * three scope factories hand out a mock scope, which the tests later verify. Each test shapes the
 * workbook's Worksheets enumeration, creates the scope, disposes it, and then checks the mocks.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class DeleteCreatedWorksheetsScopeTests : AutoMockingTestsBase
    {
        /// <summary>
        /// Workbook handed to the scope under test; each test attaches a Sheets mock to its
        /// Worksheets getter before creating the scope.
        /// </summary>
        private readonly Mock<Workbook> _workbookMock;
        private readonly Mock<IExcelScopeFactory<IIndicateLongExcelOperationScope>> _indicateLongExcelOperationScopeFactory;
        private readonly Mock<IExcelScopeFactory<IManualExcelCalculationScope>> _manualExcelCalculationScopeFactory;
        private readonly Mock<IExcelScopeFactory<INoExcelAlertsScope>> _noExcelAlertsScopeFactory;
        /// <summary>
        /// Mock scopes obtained from the factory setups, kept so the assertions can check that
        /// disposing the scope under test disposes each of them.
        /// </summary>
        private readonly Mock<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScope;
        private readonly Mock<IManualExcelCalculationScope> _manualExcelCalculationScope;
        private readonly Mock<INoExcelAlertsScope> _noExcelAlertsScopeMock;

        public DeleteCreatedWorksheetsScopeTests()
        {
            this._workbookMock = new Mock<Workbook>();

            // Stubs YieldAsync to return an ImmediateAwaiter instead of the mock's default value,
            // so awaiting it inside the scope completes.
            this.Mocker
                .Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            this._indicateLongExcelOperationScopeFactory = this.Mocker.Mock<IExcelScopeFactory<IIndicateLongExcelOperationScope>>();
            // The mock obtained here is the same one the assertions verify for disposal.
            this._indicateLongExcelOperationScope = this._indicateLongExcelOperationScopeFactory
                .Setup(x => x.CreateAsync())
                .ReturnsMockAsync<IIndicateLongExcelOperationScope, IExcelScopeFactory<IIndicateLongExcelOperationScope>>();

            this._manualExcelCalculationScopeFactory = this.Mocker.Mock<IExcelScopeFactory<IManualExcelCalculationScope>>();
            this._manualExcelCalculationScope = this._manualExcelCalculationScopeFactory
                .Setup(x => x.CreateAsync())
                .ReturnsMockAsync<IManualExcelCalculationScope, IExcelScopeFactory<IManualExcelCalculationScope>>();

            this._noExcelAlertsScopeFactory = this.Mocker.Mock<IExcelScopeFactory<INoExcelAlertsScope>>();
            this._noExcelAlertsScopeMock = this._noExcelAlertsScopeFactory
                .Setup(x => x.CreateAsync())
                .ReturnsMockAsync<INoExcelAlertsScope, IExcelScopeFactory<INoExcelAlertsScope>>();
        }

        private DeleteCreatedWorksheetsScope CreateService()
        {
            // The workbook is passed as a typed parameter of type object, so it fills a
            // constructor parameter declared as object; every other dependency comes from the
            // auto-mocker.
            return this.Mocker.Create<DeleteCreatedWorksheetsScope>(TypedParameter.From<object>(this._workbookMock.Object));
        }

        [TestMethod]
        public async Task Operates_Within_No_Alerts_Manual_Calculation_And_Long_Operation_Indication_Scopes()
        {
            // arrange
            var sheetsMock = this._workbookMock
                .GetterReturnsMock<Sheets, Workbook>(x => x.Worksheets);
            // A single sheet exists both at creation and at disposal, so this test is only about
            // the three scopes being disposed, not about deletion.
            var worksheetMock1 = new Mock<Worksheet>();
            worksheetMock1.SetupGet(x => x.Name).Returns("ws");
            sheetsMock.SetupEnumerable(new[] { worksheetMock1.Object });
            var sut = this.CreateService();

            // act
            await sut.DisposeAsync();

            // assert
            this._noExcelAlertsScopeMock.VerifyOnce(x => x.DisposeAsync());
            this._manualExcelCalculationScope.VerifyOnce(x => x.DisposeAsync());
            this._indicateLongExcelOperationScope.VerifyOnce(x => x.DisposeAsync());
        }

        [TestMethod]
        public async Task Deletes_Worksheets_That_Appeared_Between_Creation_And_Disposal_Of_Scope()
        {
            // arrange
            var sheetsMock = this._workbookMock
                .GetterReturnsMock<Sheets, Workbook>(x => x.Worksheets);

            // Each worksheet gets a distinct Name; "old" exists when the scope is created, while
            // "new" only appears afterwards.
            var worksheetMock1 = new Mock<Worksheet>();
            worksheetMock1.SetupGet(x => x.Name).Returns("old");
            var worksheetMock2 = new Mock<Worksheet>();
            worksheetMock2.SetupGet(x => x.Name).Returns("new");

            sheetsMock.SetupEnumerable(new[] { worksheetMock1.Object });
            var sut = this.CreateService();

            // Reconfigured after construction, so the enumeration seen at disposal includes a
            // sheet that was not there at creation.
            sheetsMock.SetupEnumerable(new[] { worksheetMock1.Object, worksheetMock2.Object });

            // act
            await sut.DisposeAsync();

            // assert
            worksheetMock1.VerifyNever(x => x.Delete());
            // Only the sheet absent at creation is deleted; the one that already existed must be
            // left alone.
            worksheetMock2.VerifyOnce(x => x.Delete());
        }
    }
}
