/*
 * Checks that each {parameter} in the template is replaced by its named range's value. The test
 * wires a blueprint instance mock whose worksheet's Parent is a workbook mock. Named-range lookups
 * and the name setter are served by auto-mocked dependencies.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using ISwitchToMacroContext = Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext;

namespace Talbevia.Reports.Distribution.Tests
{
	[TestClass]
	public partial class SetBlueprintInstanceWorksheetNameServiceTests : AutoMockingTestsBase
	{
		private readonly Mock<IBlueprintInstance> _blueprintInstanceMock;
		private readonly Mock<Worksheet> _worksheetMock;
		private readonly Mock<Workbook> _workbookMock;

		private readonly SetBlueprintInstanceWorksheetNameService _service;

		public SetBlueprintInstanceWorksheetNameServiceTests()
		{
			_blueprintInstanceMock = new Mock<IBlueprintInstance>();
			_worksheetMock = _blueprintInstanceMock.GetterReturnsMock(x => x.InstantiatedWorksheet);
			// Parent is typed as object, so the returned mock is cast to Workbook to be usable
			// later in the verification.
			_workbookMock = _worksheetMock.GetterReturns().CastedMock<Workbook>(x => x.Parent);

			_findNamedRangeMock = Mocker.Mock<IFindNamedRange>();
			_safeSetWorksheetNameMock = Mocker.Mock<ISafeSetWorksheetName>();
            var switchToMacroContextMock = Mocker.Mock<ISwitchToMacroContext>();
            // YieldAsync is set up to return an ImmediateAwaiter so that SetNameAsync has an
            // awaiter to await.
            switchToMacroContextMock.Setup(x => x.YieldAsync()).Returns(new Talbevia.Reports.ExcelInterop.Concurrency.ImmediateAwaiter());

            _service = Mocker.Create<SetBlueprintInstanceWorksheetNameService>();
		}

		[TestMethod]
		public async Task Replaces_Each_Template_Parameter_With_Worksheet_Scoped_Named_Range_Contents()
		{
			_blueprintInstanceMock.SetupGet(x => x.WorksheetNameTemplate).Returns("P&L {branch} {ledger}");

			// Each setup is keyed on both the worksheet and the parameter name, so a lookup
			// against another sheet or name won't get these values.
			_findNamedRangeMock.Setup(x => x.GetSingleWorksheetScoped(_worksheetMock.Object, "branch")).ReturnsMock().SetupGet(x => x.Value2).Returns("PRODWHOLE");
			_findNamedRangeMock.Setup(x => x.GetSingleWorksheetScoped(_worksheetMock.Object, "ledger")).ReturnsMock().SetupGet(x => x.Value2).Returns("ACTUAL");

			await _service.SetNameAsync(_blueprintInstanceMock.Object);

			// The literal text and spaces survive the replacement: "P&L {branch} {ledger}" becomes
			// "P&L PRODWHOLE ACTUAL".
			_safeSetWorksheetNameMock.VerifyOnce(x => x.SafeSetName(_workbookMock.Object, _worksheetMock.Object, "P&L PRODWHOLE ACTUAL"));
		}
	}
}
