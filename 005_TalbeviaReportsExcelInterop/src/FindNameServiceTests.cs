/*
 * Unit tests for the name lookup service, built on mocked Excel interop objects. The constructor
 * wires an unqualified-name mock that returns each Name's Name property unchanged, so each test
 * controls matching only through Name. A Parent set to a Worksheet or Workbook mock decides scope.
 * The workbook-level tests feed names through the workbook names collector mock, and the
 * worksheet-level tests feed them through the worksheet's Names collection.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class FindNameServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<IGetAllWorkbookNames> _getAllWorkbookNamesMock;
        private readonly FindNameService _service;

        public FindNameServiceTests() : base(null, MockBehavior.Loose)
        {
            _getAllWorkbookNamesMock = Mocker.Mock<IGetAllWorkbookNames>();
            // Returning x.Name unchanged makes the unqualified name equal the raw name, so no
            // qualifier stripping is exercised by these tests.
            Mocker.Mock<IGetUnqualifiedExcelName>().Setup(x => x.GetUnqualifiedName(It.IsAny<Name>())).Returns((Name x) => x.Name);
            _service = Mocker.Create<FindNameService>();
        }

        [TestMethod]
        public void Find_All_Returns_All_Workbook_And_Worksheet_Names_Where_Unqualified_Name_Matches_Case_Insensitively_One_Of_Desired_Names()
        {
            var workbook = Mock.Of<Workbook>();

            // The desired names differ in case from the stored names "first" and "third", so a
            // match shows that the comparison ignores case.
            var desiredNames = new[] { "FIRST", "tHirD" };
            var firstNameMock = new Mock<Name>();
            firstNameMock.SetupGet(x => x.Name).Returns("first");
            // This name is sheet-scoped; FindAll still returns it because it never looks at
            // Parent.
            firstNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Worksheet>());
            var secondNameMock = new Mock<Name>();
            secondNameMock.SetupGet(x => x.Name).Returns("second");
            secondNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Workbook>());
            var thirdNameMock = new Mock<Name>();
            thirdNameMock.SetupGet(x => x.Name).Returns("third");
            thirdNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Workbook>());

            _getAllWorkbookNamesMock.Setup(x => x.Get(workbook)).Returns(new[] { firstNameMock.Object, secondNameMock.Object, thirdNameMock.Object });

            // Expected: first and third match, while second matches no desired name.
            // BeEquivalentTo does not require the same order.
            _service.FindAll(workbook, desiredNames)
                .Should()
                .BeEquivalentTo(new[] { firstNameMock.Object, thirdNameMock.Object });
        }

        [TestMethod]
        public void Find_All_Workbook_Scoped_Returns_All_Workbook_Scoped_Names_Where_Unqualified_Name_Matches_Case_Insensitively_One_Of_Desired_Names()
        {
            var workbook = Mock.Of<Workbook>();

            var desiredNames = new[] { "FIRST", "tHirD" };
            var firstNameMock = new Mock<Name>();
            firstNameMock.SetupGet(x => x.Name).Returns("first");
            // This Worksheet parent is what keeps "first" out of the workbook-scoped result.
            firstNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Worksheet>());
            var secondNameMock = new Mock<Name>();
            secondNameMock.SetupGet(x => x.Name).Returns("second");
            secondNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Workbook>());
            var thirdNameMock = new Mock<Name>();
            thirdNameMock.SetupGet(x => x.Name).Returns("third");
            thirdNameMock.SetupGet(x => x.Parent).Returns(Mock.Of<Workbook>());

            _getAllWorkbookNamesMock.Setup(x => x.Get(workbook)).Returns(new[] { firstNameMock.Object, secondNameMock.Object, thirdNameMock.Object });

            // Only "third" remains: "second" fails the name match and "first" fails the scope
            // check.
            _service.FindAllWorkbookScoped(workbook, desiredNames)
                .Should()
                .BeEquivalentTo(new[] { thirdNameMock.Object });
        }

        [TestMethod]
        public void Find_All_Worksheet_Scoped_Returns_All_Worksheet_Names_Where_Unqualified_Name_Matches_Case_Insensitively_One_Of_Desired_Names()
        {
            var desiredNames = new[] { "FIRST", "tHirD" };
            // No Parent is set, because the worksheet-scoped search reads names straight from the
            // worksheet and never checks scope.
            var firstNameMock = new Mock<Name>();
            firstNameMock.SetupGet(x => x.Name).Returns("first");
            var secondNameMock = new Mock<Name>();
            secondNameMock.SetupGet(x => x.Name).Returns("second");
            var thirdNameMock = new Mock<Name>();
            thirdNameMock.SetupGet(x => x.Name).Returns("third");

            var worksheetMock = new Mock<Worksheet>();
            // The worksheet's Names getter is set up to enumerate the three names, which is the
            // collection FindAllWorksheetScoped casts and filters.
            worksheetMock.GetterReturnsMock(x => x.Names).SetupEnumerable(new[] { firstNameMock.Object, secondNameMock.Object, thirdNameMock.Object });

            _service.FindAllWorksheetScoped(worksheetMock.Object, desiredNames)
                .Should()
                .BeEquivalentTo(new[] { firstNameMock.Object, thirdNameMock.Object });
        }

        [TestMethod]
        public void Find_Single_Worksheet_Scoped_When_Name_Case_Insensitively_Exists_On_Worksheet_Returns_It()
        {
            var nameMock = new Mock<Name>();
            nameMock.SetupGet(x => x.Name).Returns("first");

            var worksheetMock = new Mock<Worksheet>();
            worksheetMock.GetterReturnsMock(x => x.Names).SetupEnumerable(new[] { nameMock.Object });

            // Looking up "FIRST" against the stored "first" checks that the single lookup is
            // case-insensitive.
            _service.FindSingleWorksheetScoped(worksheetMock.Object, "FIRST")
                .Should()
                .Be(nameMock.Object);
        }

        [TestMethod]
        public void Find_Single_Worksheet_Scoped_When_Name_Does_Not_Exist_On_Worksheet_Returns_Null()
        {
            var worksheetMock = new Mock<Worksheet>();
            // Names is given no items, so the zero-match branch returns null rather than throwing.
            worksheetMock.GetterReturnsMock(x => x.Names).SetupEnumerable();

            _service.FindSingleWorksheetScoped(worksheetMock.Object, "any")
                .Should()
                .Be(null);
        }
    }
}
