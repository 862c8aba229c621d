/*
 * Checks that the workbook service names the first sheet of a newly added workbook with the
 * sanitizer's output rather than the raw name. The constructor mocks the chain from application
 * through Workbooks, Add, Worksheets and index 1, makes Name a tracked property, and lets the
 * auto-mocker build the service from these mocks.
 */
using System;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop {
  [TestClass]
  public class CreateWorkbookServiceTests : AutoMockingTestsBase {
    readonly CreateWorkbookService _service;

    readonly string _worksheetName = "Oompa Loompa";
    readonly string _sanitizedWorksheetName = "Doompety Doo";

    public CreateWorkbookServiceTests() {
      Mocker
        // Mock the Excel interop
        .Mock<IGetExcelApplication>()
        .GetterReturnsMock(x => x.Application)
        .GetterReturnsMock(x => x.Workbooks)
        .Setup(x => x.Add(Type.Missing))
        .ReturnsMock()
        .GetterReturnsMock(x => x.Worksheets)
        .GetterReturns()
        .CastedMock<Worksheet>(x => x[1])
        .SetupProperty(x => x.Name);

      // Mock the sanitize function such that the sanitized name is not the original name and always returns value _sanitizedWorksheetName
      Mocker
        .Mock<ISanitizeWorksheetName>()
        .Setup(x => x.Sanitize(_worksheetName))
        .Returns(_sanitizedWorksheetName);

      _service = Mocker.Create<CreateWorkbookService>();
    }

    [TestMethod]
    public void Renames_Created_Worksheet_To_Specified_Sanitized_Worksheet_Name() {
      // The sanitizer setup matches only the exact string _worksheetName, so this assertion
      // depends on the service passing the name through unchanged.
      _service.Create(_worksheetName).Name.Should().Be(_sanitizedWorksheetName);
    }
  }
}
