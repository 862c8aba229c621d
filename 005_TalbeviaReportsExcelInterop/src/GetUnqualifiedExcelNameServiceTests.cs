/*
 * Data-driven test of the Name overload of GetUnqualifiedExcelNameService. A mocked Excel Name
 * reports the qualified text, and the result must keep only the part after the last '!'.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class GetUnqualifiedExcelNameServiceTests: AutoMockingTestsBase
    {
        private readonly GetUnqualifiedExcelNameService _service;

        public GetUnqualifiedExcelNameServiceTests() : base()
        {
            _service = Mocker.Create<GetUnqualifiedExcelNameService>();
        }

        /// <summary>
        /// The row with two '!' checks that the last one, not the first, sets the cut point; the
        /// plain "Name" row covers the path with no qualifier.
        /// </summary>
        [DataTestMethod]
        [DataRow("Workbook!Worksheet!Name", "Name")]
        [DataRow("Name", "Name")]
        public void Returns_Unqualified_Excel_Name(string qualifiedName, string expectedUnqualifiedName)
        {
            Mock<Name> name = new Mock<Name>();
            name
                .SetupGet(x => x.Name)
                .Returns(qualifiedName);

            _service
                .GetUnqualifiedName(name.Object)
                .Should().Be(expectedUnqualifiedName);
        }
    }
}
