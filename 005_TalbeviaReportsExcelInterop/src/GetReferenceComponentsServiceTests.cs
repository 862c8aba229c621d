/*
 * Tests one successful case for each pattern in GetReferenceComponentsService, using Windows-style
 * paths with extra dots in folder names.
 */
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class GetReferenceComponentsServiceTests: AutoMockingTestsBase
    {
        private readonly GetReferenceComponentsService _service;

        public GetReferenceComponentsServiceTests()
        {
            _service = Mocker.Create<GetReferenceComponentsService>();
        }
        [TestMethod]
        public void Properly_Extracts_When_Only_Filename_Present()
        {
            // There is no ']' here, so the first pattern fails and the filename-only pattern
            // matches. The greedy ".*" spans the dot in the folder name, and '#' stays in the
            // unqualified part.
            var result = _service.Get(@"\Users\sampleuser.Utilizador\Downloads\MyReport.xlsx!mydata#");

            result.Filename.Should().Be(@"\Users\sampleuser.Utilizador\Downloads\MyReport.xlsx");
            result.WorksheetName.Should().BeNull();
            result.UnqualifiedReference.Should().Be("mydata#");
        }

        [TestMethod]
        public void Properly_Extracts_When_Both_File_And_Workbook_Name_Present()
        {
            // The surrounding quotes are stripped, but the filename keeps its '[' and ']'. The
            // text after ']' becomes the worksheet name.
            var result = _service.Get(@"'\Users\sampleuser.Utilizador\Downloads\[blueprint_test.xlsx]Details'!R7C3:R37C8");

            result.Filename.Should().Be(@"\Users\sampleuser.Utilizador\Downloads\[blueprint_test.xlsx]");
            result.WorksheetName.Should().Be("Details");
            result.UnqualifiedReference.Should().Be("R7C3:R37C8");
        }

        [TestMethod]
        public void Properly_Extracts_When_Only_Worksheet_Name_Present()
        {
            // There is no .xls extension, so both filename patterns fail and the quoted text is
            // taken as the worksheet name.
            var result = _service.Get(@"'Details'!R7C3:R37C8");

            result.Filename.Should().Be(null);
            result.WorksheetName.Should().Be("Details");
            result.UnqualifiedReference.Should().Be("R7C3:R37C8");
        }

    }
}
