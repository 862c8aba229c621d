/*
 * Unit tests for InstantiateBlueprintService, with dependencies auto-mocked. The constructor sets
 * up a blueprint whose source worksheet is found in a mock workbook and duplicated into one shared
 * mock worksheet, and it makes the macro-context yield finish at once. One test checks that each
 * parameter tuple yields one instance, in input order, paired with the duplicate and never
 * renamed. The other test checks that the duplicate gets a workbook name that records the source
 * worksheet name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Talbevia.Reports.Distribution
{
    [TestClass]
    public partial class InstantiateBlueprintServiceTests : AutoMockingTestsBase
    {
        private readonly string _sourceWorksheetName;
        private readonly string _worksheetNameTemplate;
        private readonly Mock<IBlueprint> _blueprintMock;
        private readonly Mock<Workbook> _workbookMock;
        private readonly Mock<Worksheet> _sourceWorksheetMock;
        private readonly Mock<Worksheet> _duplicatedWorksheetMock;
        private readonly Mock<Names> _duplicatedWorksheetNamesCollection;
        private readonly InstantiateBlueprintService _service;

        public InstantiateBlueprintServiceTests()
        {
            _sourceWorksheetName = "source-worksheet";
            // The template holds a placeholder, yet the first test expects Name never to be set,
            // so applying it is outside what these tests expect of the service.
            _worksheetNameTemplate = "blueprint-instance-name-{{foo}}";
            _blueprintMock = new Mock<IBlueprint>();
            _blueprintMock.SetupGet(x => x.SourceWorksheetName).Returns(_sourceWorksheetName);
            _blueprintMock.SetupGet(x => x.WorksheetNameTemplate).Returns(_worksheetNameTemplate);

            _workbookMock = new Mock<Workbook>();

            _findWorksheetMock = Mocker.Mock<IFindWorksheet>();
            // Only a lookup in this workbook under the blueprint's source name is set up to return
            // the source sheet mock, and the duplication setup below is keyed on that mock.
            _sourceWorksheetMock = _findWorksheetMock
                .Setup(x => x.Get(_workbookMock.Object, _sourceWorksheetName))
                .ReturnsMock();

            _duplicateWorksheetMock = Mocker.Mock<IDuplicateWorksheet>();
            // Every duplication of the source sheet returns this same mock, so both instances in
            // the first test share one worksheet object.
            _duplicatedWorksheetMock = _duplicateWorksheetMock
                .Setup(x => x.DuplicateBefore(_sourceWorksheetMock.Object))
                .ReturnsMock();
            // The duplicate's Names collection is kept so the second test can verify the Add call
            // made on it.
            _duplicatedWorksheetNamesCollection = _duplicatedWorksheetMock
                .GetterReturnsMock(x => x.Names);

            var switchToMacroContextMock = Mocker.Mock<ISwitchToMacroContext>();
            // Returning an ImmediateAwaiter lets the service's awaits on YieldAsync continue in
            // the test without an Excel macro context.
            switchToMacroContextMock
                .Setup(x => x.YieldAsync())
                .Returns(new ImmediateAwaiter());

            _service = Mocker.Create<InstantiateBlueprintService>();
        }

        [TestMethod]
        public async Task Instantiates_Blueprint_For_Every_Parameter_Tuple_But_Does_Not_Set_Name_To_Worksheet()
        {
            // Empty mock dictionaries serve only as identity markers, because the assertions
            // compare references, not contents.
            var firstParameterTuple = new Mock<IReadOnlyDictionary<string, string>>().Object;
            var secondParameterTuple = new Mock<IReadOnlyDictionary<string, string>>().Object;

            // ToArrayAsync drains the asynchronous sequence, so every instance is produced before
            // the assertions run.
            var instances = await _service
                .InstantiateAsync(_workbookMock.Object, _blueprintMock.Object, new[]
                {
                    firstParameterTuple,
                    secondParameterTuple
                })
                .ToArrayAsync();

            instances.Length.Should().Be(2);

            instances[0].InstantiatedWorksheet.Should()
                .BeSameAs(_duplicatedWorksheetMock.Object);
            instances[0].Parameters.Should()
                .BeSameAs(firstParameterTuple);
            instances[1].InstantiatedWorksheet.Should()
                .BeSameAs(_duplicatedWorksheetMock.Object);
            instances[1].Parameters.Should()
                .BeSameAs(secondParameterTuple);

            _duplicatedWorksheetMock.VerifySet(x => x.Name = It.IsAny<string>(), Times.Never);
        }

        [TestMethod]
        public async Task Sets_Blueprint_Source_Name_To_Duplicated_Worksheets()
        {
            var parameterTuple = new Mock<IReadOnlyDictionary<string, string>>().Object;

            await _service
                .InstantiateAsync(_workbookMock.Object, _blueprintMock.Object, new[]
                {
                    parameterTuple
                })
                .ToArrayAsync();

            // Names.Add takes eleven arguments: the name and the source sheet name are checked,
            // and the other nine must be Type.Missing, matched exactly once for the single tuple.
            _duplicatedWorksheetNamesCollection
                .VerifyOnce(x => x.Add(
                    "TalbeviaBlueprintSourceWorksheet",
                    _sourceWorksheetName,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing));
        }
    }
}
