/*
 * Checks that the parser splits on semicolons, drops empty and blank entries, trims the rest,
 * keeps their order and swaps in the blueprint returned for a recognised name.
 */
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.Distribution
{
    [TestClass]
    public class ParseWorksheetSelectionServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<ITryParseAsBlueprint> _tryParseAsBlueprintMock;
        private readonly ParseWorksheetSelectionService _service;

        public ParseWorksheetSelectionServiceTests()
        {
            _tryParseAsBlueprintMock = Mocker.Mock<ITryParseAsBlueprint>();
            _service = Mocker.Create<ParseWorksheetSelectionService>();
        }

        [TestMethod]
        public void Parses_Worksheet_Selection_Properly()
        {
            var mockedBlueprint = Mock.Of<IBlueprint>();
            // Traced: " foo" becomes "foo", then "bar", the empty gaps are removed, " baz "
            // becomes "baz", then "qux", and " " is dropped as blank, which leaves four items.
            var worksheetSelectionString = " foo;bar;; baz ;;qux; ;";

            _tryParseAsBlueprintMock
                .Setup(x => x.TryParse("foo"))
                .Returns((IBlueprint)null);
            _tryParseAsBlueprintMock
                .Setup(x => x.TryParse("bar"))
                .Returns((IBlueprint)null);
            // Only "baz" maps to a blueprint; the other entries get null and become plain items.
            _tryParseAsBlueprintMock
                .Setup(x => x.TryParse("baz"))
                .Returns(mockedBlueprint);
            _tryParseAsBlueprintMock
                .Setup(x => x.TryParse("qux"))
                .Returns((IBlueprint)null);

            var result = _service.Parse(worksheetSelectionString);
            // Equal compares items in order with Equals, so the struct items match by name and the
            // blueprint matches by reference.
            result.Should().Equal(
                new IWorksheetSelectionItem[]
                {
                    new NonBlueprintWorksheetSelectionItem("foo"),
                    new NonBlueprintWorksheetSelectionItem("bar"),
                    mockedBlueprint,
                    new NonBlueprintWorksheetSelectionItem("qux"),
                });
        }
    }
}
