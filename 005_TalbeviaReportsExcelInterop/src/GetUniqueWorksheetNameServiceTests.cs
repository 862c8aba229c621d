/*
 * Unit tests for GetUniqueWorksheetNameService.Get, which takes a workbook and a desired sheet
 * name and returns the name to use. Each test fills the worksheet collection of a plain Moq
 * workbook through SetupExistingWorksheetNames. The sanitizer is an auto-mocked dependency that
 * returns its input unchanged by default, so most tests see truncation and numeric postfixes
 * directly. Together the cases pin down a 31-character limit, clashes found regardless of case,
 * and postfixes that count upward from 2 while the result stays within the limit.
 */
using System.Linq;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class GetUniqueWorksheetNameServiceTests: AutoMockingTestsBase
    {
        private readonly Mock<Workbook> _workbook;
        private readonly Mock<ISanitizeWorksheetName> _sanitizeWorksheetName;

        private readonly GetUniqueWorksheetNameService _service;

        public GetUniqueWorksheetNameServiceTests()
        {
            _workbook = new Mock<Workbook>();
            
            // This identity setup passes every name through unchanged unless a test adds a more
            // specific setup, as Sanitizes_Desired_Worksheet_Name does.
            _sanitizeWorksheetName = Mocker.Mock<ISanitizeWorksheetName>();
            _sanitizeWorksheetName
                .Setup(x => x.Sanitize(It.IsAny<string>()))
                .Returns<string>(value => value);

            _service = Mocker.Create<GetUniqueWorksheetNameService>();
        }

        /// <summary>
        /// Each name becomes a mocked Worksheet whose Name getter returns it. Calling this with no
        /// arguments gives a workbook with no sheets, so nothing clashes.
        /// </summary>
        private void SetupExistingWorksheetNames(params string[] worksheetNames)
        {
            _workbook
                .GetterReturnsMock(x => x.Worksheets)
                .SetupEnumerable(worksheetNames
                    .Select(worksheetName =>
                    {
                        var sheet = new Mock<Worksheet>();
                        sheet
                            .SetupGet(worksheet => worksheet.Name)
                            .Returns(worksheetName);
                        return sheet.Object;
                    }));
        }

        [TestMethod]
        public void Sanitizes_Desired_Worksheet_Name()
        {
            SetupExistingWorksheetNames();

            string desiredName = "[desired-name]";
            string sanitizedName = "sanitized-name";
            // For this one input, this exact-argument setup takes precedence over the identity
            // setup from the constructor. The expected result therefore shows that the service
            // returns the sanitizer's output.
            _sanitizeWorksheetName
                .Setup(x => x.Sanitize(desiredName))
                .Returns(sanitizedName);
            
            _service
                .Get(_workbook.Object, desiredName)
                .Should().Be(sanitizedName);
        }

        [TestMethod]
        public void Truncates_Desired_Worksheet_Name_To_Safe_Length()
        {
            SetupExistingWorksheetNames();

            // The 44-character input is cut to its first 31 characters, which end at "over".
            string desiredName = "the quick brown fox jumped over the lazy dog";
            _service
                .Get(_workbook.Object, desiredName)
                .Should().Be("the quick brown fox jumped over");
        }

        [TestMethod]
        public void When_No_Such_Worksheet_Exists__Returns_As_Is()
        {
            SetupExistingWorksheetNames();
            
            _service
                .Get(_workbook.Object, "name")
                .Should().Be("name");
        }

        [TestMethod]
        public void When_Such_Worksheet_Exists__Adds_Postfix_2()
        {
            SetupExistingWorksheetNames("name");
            
            _service
                .Get(_workbook.Object, "name")
                .Should().Be("name2");
        }
        
        [TestMethod]
        public void When_Such_Worksheet_Exists_With_Different_Case__Adds_Postfix_2()
        {
            // An existing "NAME" still clashes with "name", and the result keeps the caller's
            // casing.
            SetupExistingWorksheetNames("NAME");
            
            _service
                .Get(_workbook.Object, "name")
                .Should().Be("name2");
        }

        [TestMethod]
        public void When_Such_Worksheet_Exists_And_Copies_With_Postfixes_Exist_Too__Adds_Incremented_Postfix()
        {
            // Postfixes 2 through 9 are all taken, so the next free number, 10, is appended.
            SetupExistingWorksheetNames(
                "name",
                "name2",
                "name3",
                "name4",
                "name5",
                "name6",
                "name7",
                "name8",
                "name9");
            
            _service
                .Get(_workbook.Object, "name")
                .Should().Be("name10");
        }

        [TestMethod]
        public void When_Name_Is_Long_And_Exists_With_Postfixes_Too__Returns_Truncated_Name_With_Incremented_Postfix()
        {
            // Here the postfix overwrites the end of the truncated name instead of extending it.
            // With "ov10" taken, "11" replaces the last two characters: "the quick brown fox
            // jumped ov" (29 characters) plus "11" stays at 31.
            SetupExistingWorksheetNames(
                "the quick brown fox jumped over",
                "the quick brown fox jumped ove1",
                "the quick brown fox jumped ove2",
                "the quick brown fox jumped ove3",
                "the quick brown fox jumped ove4",
                "the quick brown fox jumped ove5",
                "the quick brown fox jumped ove6",
                "the quick brown fox jumped ove7",
                "the quick brown fox jumped ove8",
                "the quick brown fox jumped ove9",
                "the quick brown fox jumped ov10");
            
            string desiredName = "the quick brown fox jumped over the lazy dog";
            _service
                .Get(_workbook.Object, desiredName)
                .Should().Be("the quick brown fox jumped ov11");
        }
    }
}
