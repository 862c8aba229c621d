/*
 * Checks the worksheet name that SafeSetName assigns, with the mocked IFindWorksheet deciding
 * which names already exist; each test verifies exactly one assignment to Name.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Talbevia.Reports.ExcelInterop.Tests
{
	[TestClass]
	public class SafeSetWorksheetNameServiceTests : AutoMockingTestsBase
	{
		private readonly Mock<Workbook> _workbookMock;
		private readonly Mock<Worksheet> _worksheetMock;
		private readonly Mock<IFindWorksheet> _findWorksheetMock;
		private readonly SafeSetWorksheetNameService _service;

		public SafeSetWorksheetNameServiceTests()
		{
			_workbookMock = new Mock<Workbook>();
			_worksheetMock = new Mock<Worksheet>();
			_findWorksheetMock = Mocker.Mock<IFindWorksheet>();
			_service = Mocker.Create<SafeSetWorksheetNameService>();
		}

		[TestMethod]
		public void When_Name_Contains_Unsafe_Characters_Replaces_Them_With_Dash()
		{
			_findWorksheetMock
				.Setup(x => x.Find(_workbookMock.Object, It.IsAny<string>()))
				.Returns((Worksheet) null);
			
			// Each of the seven characters ? [ ] \ / * : becomes one dash, while the comma and
			// spaces are kept.
			_service.SafeSetName(_workbookMock.Object, _worksheetMock.Object, "I said, ?[]\\/*:");

			_worksheetMock
				.VerifySet(x => x.Name = "I said, -------", Times.Once);
		}

		[TestMethod]
		public void When_Name_Is_Less_Than_31_Symbols_And_No_Such_Worksheet_Already_Exists_Sets_It_Directly()
		{
			_findWorksheetMock
				.Setup(x => x.Find(_workbookMock.Object, It.IsAny<string>()))
				.Returns((Worksheet) null);

			_service.SafeSetName(_workbookMock.Object, _worksheetMock.Object, "short-name");

			_worksheetMock
				.VerifySet(x => x.Name = "short-name", Times.Once);
		}

		[TestMethod]
		public void When_Name_Is_More_Than_31_Symbols_Truncates_It()
		{
			_findWorksheetMock
				.Setup(x => x.Find(_workbookMock.Object, It.IsAny<string>()))
				.Returns((Worksheet)null);

			// The 39-character input keeps its first 31 characters, ending in "-t".
			_service.SafeSetName(_workbookMock.Object, _worksheetMock.Object, "super-long-name-which-will-be-truncated");

			_worksheetMock
				.VerifySet(x => x.Name = "super-long-name-which-will-be-t", Times.Once);
		}

		[TestMethod]
		public void When_Name_Exists_After_Truncation_Applies_Increasing_Counter_To_Name_Until_Disambiguated()
		{
			// Every name collides except one ending in "(10)". The base name and the suffixes (2)
			// to (9) all fail, so the loop runs until the counter reaches 10.
			_findWorksheetMock
				.Setup(x => x.Find(_workbookMock.Object, It.IsAny<string>()))
				.Returns((Workbook _, string name) =>
				{
					return name.EndsWith("(10)", StringComparison.InvariantCulture) ? null : Mock.Of<Worksheet>();
				});

			_service.SafeSetName(_workbookMock.Object, _worksheetMock.Object, "super-long-name-which-will-be-truncated");

			// With the 4-character suffix "(10)", the base is cut to 27 characters,
			// "super-long-name-which-will-"; the suffixes (2) to (9) would have kept 28.
			_worksheetMock
				.VerifySet(x => x.Name = "super-long-name-which-will-(10)", Times.Once);
		}
	}
}
