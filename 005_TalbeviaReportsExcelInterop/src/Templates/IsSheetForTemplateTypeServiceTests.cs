/*
 * Unit tests on an auto-mocking base. The IFindName mock is fetched from Mocker and the service is
 * created through Mocker, while the worksheet is a plain Moq mock of the interop interface.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    [TestClass]
    public class IsSheetForTemplateTypeServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<IFindName> _findNamedRangeMock;
        private readonly Mock<Worksheet> _worksheet;
        private readonly IsSheetForTemplateTypeService _service;

        public IsSheetForTemplateTypeServiceTests()
        {
            _findNamedRangeMock = Mocker.Mock<IFindName>();
            _worksheet  = new Mock<Worksheet>();
            _service = Mocker.Create<IsSheetForTemplateTypeService>();
        }

        [TestMethod]
        public void Returns_False_When_No_Template_Name_Range_On_Worksheet()
        {
            // Making the lookup return null exercises the missing-name path, which returns false
            // before any Value is read.
            _findNamedRangeMock.Setup(x => x.FindSingleWorksheetScoped(_worksheet.Object, IsSheetForTemplateTypeService.TemplateNameRangeName)).Returns((Name?) null);
            _service.IsSheetForTemplateType(_worksheet.Object, "any-type").Should().Be(false);
        }
    }
}
