/*
 * Tests that GetFileAndWorksheetPartService requires a '!' in the reference and returns the text
 * before it.
 */
using FluentAssertions;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;
using Assert = Microsoft.VisualStudio.TestTools.UnitTesting.Assert;

namespace Talbevia.Reports.ExcelInterop.Tests
{
    [Microsoft.VisualStudio.TestTools.UnitTesting.TestClass]
    public class GetFileAndWorksheetPartServiceTests : AutoMockingTestsBase
    {
        private readonly GetFileAndWorksheetPartService _service;

        public GetFileAndWorksheetPartServiceTests()
        {
            _service = Mocker.Create<GetFileAndWorksheetPartService>();
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void When_No_Worksheet_Qualification_Throws()
        {
            Assert.ThrowsException<ReferenceNotFullyQualifiedException>(() =>
            {
                // "R1C1" has no '!', so Find returns null and Get throws.
                return _service.Get("R1C1");
            });
        }

        [Microsoft.VisualStudio.TestTools.UnitTesting.TestMethod]
        public void When_Worksheet_Reference_Exists_Returns_It()
        {
            // The split happens at the last '!'. The bracketed file part and the sheet name stay
            // together, and the range name after '!' is dropped.
            _service.Get("[FileName]WorksheetName!RangeName").Should().Be("[FileName]WorksheetName");
        }
    }
}
