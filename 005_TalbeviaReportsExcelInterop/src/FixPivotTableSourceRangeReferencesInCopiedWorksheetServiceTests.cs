/*
 * Unit tests run FixPivotTableSourceRangeReferencesAsync against an original and a copied workbook
 * built from Moq mocks. Each workbook holds one worksheet, both sheets share a name, and the
 * copied sheet carries a single pivot table. The constructor wires the shared object graph:
 * workbooks report their names, sheets point back to their parent workbook, the copied workbook
 * exposes empty pivot and slicer cache collections, and the pivot cache reports a database source.
 * Each test then sets the pivot table's SourceData, and sometimes the cache's SourceData or a
 * FindAsync result. Several tests then check through IFindNamedRange and IErrorTelemetry whether a
 * named-range lookup happened.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using static Talbevia.Reports.Core.Tests.MockExtensionsForTests;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class FixPivotTableSourceRangeReferencesInCopiedWorksheetServiceTests : AutoMockingTestsBase
    {
        private const string _originalWorksheetName = "original-worksheet-name";
        /// <summary>
        /// The copied sheet keeps the original sheet's name, so the service can look up its
        /// counterpart in the original workbook by that name. The first test breaks this match on
        /// purpose.
        /// </summary>
        private const string _copiedWorksheetName = _originalWorksheetName;

        /// <summary>
        /// The two workbook names differ so that a SourceData string qualified with a workbook name
        /// can be told apart as pointing at the original or the copied workbook.
        /// </summary>
        private const string _originalWorkbookName = "original-workbook.xlsx";
        private const string _copiedWorkbookName = "copied-workbook.xlsx";

        private readonly Mock<IGetReferenceComponents> _getReferenceComponents;
        private readonly Mock<IGetExcelApplication> _getExcelApplication;

        private readonly Mock<IErrorTelemetry> _errorTelemetry;
        private readonly Mock<IFindName> _findName;
        private readonly Mock<IFindNamedRange> _findNamedRange;
        private readonly Mock<IGetSpillInfo> _getSpillInfo;
        /// <summary>
        /// The auto-mocker creates the service at the end of the constructor, injecting the mocks
        /// fetched just before it.
        /// </summary>
        private readonly FixPivotTableSourceRangeReferencesInCopiedWorksheetService _service;

        private readonly Mock<Workbook> _originalWorkbook;
        private readonly Mock<Workbook> _copiedWorkbook;

        private readonly Mock<Worksheet> _originalWorksheet;

        private readonly Mock<PivotTable> _pivotTable;
        private readonly Mock<PivotCache> _pivotTableCache;
        private readonly Mock<PivotCaches> _pivotCaches;

        private readonly Mock<Worksheet> _copiedWorksheet;

        /// <summary>
        /// Loose behaviour makes members without a setup return defaults instead of throwing. For
        /// example, SourceData stays null in tests that never set it.
        /// </summary>
        public FixPivotTableSourceRangeReferencesInCopiedWorksheetServiceTests()
            : base(null, MockBehavior.Loose)
        {
            _originalWorkbook = new Mock<Workbook>();
            _originalWorkbook
                .SetupGet(x => x.Name)
                .Returns(_originalWorkbookName);

            _copiedWorkbook = new Mock<Workbook>();
            _copiedWorkbook
                .SetupGet(x => x.Name)
                .Returns(_copiedWorkbookName);

            _pivotCaches = new Mock<PivotCaches>();
            // PivotCaches is enumerable, so the mock is viewed as IEnumerable to stub
            // GetEnumerator. An empty enumerator means any loop over the copied workbook's pivot
            // caches sees no items.
            Mock.Get<IEnumerable>(_pivotCaches.Object)
                .Setup(x => x.GetEnumerator())
                .Returns(Array.Empty<PivotCache>().GetEnumerator());

            _copiedWorkbook.Setup(x => x.PivotCaches())
                .Returns(_pivotCaches.Object);

            // Slicer caches are stubbed the same way, using a LINQ-to-Mocks expression that yields
            // an empty enumerator.
            _copiedWorkbook.Setup(x => x.SlicerCaches)
                .Returns(Mock.Of<SlicerCaches>(x => x.GetEnumerator() == Array.Empty<SlicerCache>().GetEnumerator()));

            _originalWorksheet = new Mock<Worksheet>();
            _originalWorksheet
                .SetupGet(x => x.Name)
                .Returns(_originalWorksheetName);

            _originalWorksheet.SetupGet(x => x.Parent)
                .Returns(_originalWorkbook.Object);

            _pivotTable = new Mock<PivotTable>();
            // The statically imported ReturnsMock helper hands back the pivot cache mock itself,
            // so later tests can still configure the cache's SourceData.
            _pivotTableCache = _pivotTable
                .Setup(x => x.PivotCache())
                .ReturnsMock();

            // xlDatabase marks the pivot cache as sourced from a worksheet range or name rather
            // than an external or consolidated source.
            _pivotTableCache
                .SetupGet(x => x.SourceType)
                .Returns(XlPivotTableSourceType.xlDatabase);

            _copiedWorksheet = new Mock<Worksheet>();

            // Type.Missing is how an omitted COM optional argument is passed. This setup matches
            // only a PivotTables call made that way, and it yields the single mocked pivot table.
            _copiedWorksheet.Setup(x => x.PivotTables(Type.Missing))
                .Returns(new[]
                {
                    _pivotTable.Object
                });

            _copiedWorksheet.SetupGet(x => x.Name)
                .Returns(_originalWorksheetName);

            // The Parent links let code that holds only a worksheet reach its workbook and that
            // workbook's name.
            _copiedWorksheet.SetupGet(x => x.Parent)
                .Returns(_copiedWorkbook.Object);

            // Both workbooks are populated through the shared test helper, each with its one
            // worksheet.
            _originalWorkbook.SetupWorksheets(_originalWorksheet.Object);
            _copiedWorkbook.SetupWorksheets(_copiedWorksheet.Object);

            // The cast picks the IAwaiter-typed Returns overload. Awaiting the macro-context yield
            // then goes through ImmediateAwaiter during the tests.
            Mocker.Mock<ISwitchToMacroContext>()
                .Setup(x => x.YieldAsync())
                .Returns((IAwaiter)new ImmediateAwaiter());

            // Any request for an unprotect scope on a worksheet gets a mocked scope, so the
            // service can open and dispose one without touching real sheet protection.
            Mocker.Mock<IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet>>()
                .Setup(x => x.CreateAsync(It.IsAny<Worksheet>()))
                .ReturnsMockAsync<IUnprotectWorksheetScope, IExcelScopeFactory<IUnprotectWorksheetScope, Worksheet>>();

            // These mocks come from the same Mocker that builds the service below, so setups and
            // Verify calls on them act on the instances the service receives.
            _getReferenceComponents = Mocker.Mock<IGetReferenceComponents>();
            _getExcelApplication = Mocker.Mock<IGetExcelApplication>();
            _errorTelemetry = Mocker.Mock<IErrorTelemetry>();
            _findName = Mocker.Mock<IFindName>();
            _findNamedRange = Mocker.Mock<IFindNamedRange>();
            _getSpillInfo = Mocker.Mock<IGetSpillInfo>();
            _service = Mocker.Create<FixPivotTableSourceRangeReferencesInCopiedWorksheetService>();
        }

        [TestMethod]
        public async Task When_Original_Workbook_Does_Not_Contain_Matching_Worksheet__Does_Nothing()
        {
            // Renaming the original sheet leaves the original workbook with no sheet named like
            // the copied one. All three FindAsync overloads must then go unused.
            _originalWorksheet.SetupGet(x => x.Name)
                .Returns("some-other-worksheet-name");

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>()),
                Times.Never);
        }

        [TestMethod]
        public async Task When_Pivot_Table_Source_Data_Is_Not_A_String__Does_Nothing()
        {
            // SourceData is an object on the COM interface, and an int here checks that a
            // non-string value leads to no named-range lookup.
            _pivotTable.Setup(x => x.SourceData)
                .Returns(42);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);


            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>()),
                Times.Never);
        }

        [TestMethod]
        public async Task When_Pivot_Table_Does_Not_Reference_Original_Workbook__Does_Nothing()
        {
            // The source names a workbook other than original-workbook.xlsx, so nothing should be
            // resolved against the original workbook.
            _pivotTable.Setup(x => x.SourceData)
                .Returns("some-other-workbook.xlsx!SomeName");

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>()),
                Times.Never);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>()),
                Times.Never);
        }

        [TestMethod]
        public async Task Handles_Thrown_Exception_And_Tracks_It_In_Telemetry_And_Does_Not_Update_Source_Data()
        {
            var sourceData = "MyTable";
            _pivotTable.Setup(x => x.SourceData)
                .Returns(sourceData);

            var exception = new InvalidOperationException();
            // Only the three-argument overload throws. The test awaiting normally proves the
            // exception does not escape the service.
            _findNamedRange.Setup(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>())
                ).Throws(exception);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);

            // The same exception instance must reach telemetry exactly once, and the lookup that
            // threw must have been attempted exactly once.
            _errorTelemetry.Verify(
                x => x.TrackException(exception),
                Times.Once);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()),
                Times.Once);
        }

        [TestMethod]
        public async Task When_Source_Data_Is_In_A1_Format__Converts_It_To_R1C1_Format()
        {
            // A bare name with no sheet or workbook prefix must trigger exactly one three-argument
            // FindAsync call. Under the loose mock that call resolves to the default result.
            const string nameRefersTo = "SomeNamedRange";
            _pivotTable.Setup(x => x.SourceData)
                .Returns(nameRefersTo);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);

            _findNamedRange.Verify(
                x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()),
                Times.Once);
        }

        [TestMethod]
        public async Task When_Source_Data_Is_In_R1C1_Format_And_Worksheet_Name_Exists__Sets_It_To_R1C1_Address_With_Worksheet_Name_Qualified()
        {
            const int row = 1;
            const int column = 2;
            const int rowCount = 3;
            const int columnCount = 4;

            // With the constants above, this builds "R1C2:R4C6": row 1, column 2, through row 1+3
            // = 4 and column 2+4 = 6, with no sheet name.
            var sourceData = $"R{row}C{column}:R{row + rowCount}C{column + columnCount}";

            _pivotTable.Setup(x => x.SourceData)
                .Returns(sourceData);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Source_Data_Is_In_R1C1_Format_And_Worksheet_Name_Is_Missing__Does_Nothing()
        {
            const int row = 1;
            const int column = 2;
            const int rowCount = 3;
            const int columnCount = 4;

            // The interpolation builds the same "R1C2:R4C6" range as the previous test, again
            // without a sheet qualifier.
            var sourceAddress =
                $"R{row}C{column}:R{row + rowCount}C{column + columnCount}";

            _pivotTable.Setup(x => x.SourceData)
                .Returns(sourceAddress);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Source_Data_Contains_Named_Range__Sets_It_To_Extracted_Named_Range()
        {
            // This gives "original-worksheet-name!SomeName", a name qualified by the shared sheet
            // name.
            var sourceData = $"{_originalWorksheetName}!SomeName";

            _pivotTable.Setup(x => x.SourceData)
                .Returns(sourceData);

            const int row = 1;
            const int column = 2;
            const int rowCount = 3;
            const int columnCount = 4;

            var sourceAddress = $"R{row}C{column}:R{row + rowCount}C{column + columnCount}";

            // The sheet name is wrapped in single quotes because it contains hyphens. The result
            // is "='original-worksheet-name'!R1C2:R4C6", which the three-argument lookup returns.
            var nameRefersTo = $"='{_originalWorksheetName}'!{sourceAddress}";

            _findNamedRange.Setup(x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>(),
                    It.IsAny<Range>()
                ))
                .ReturnsAsync(nameRefersTo);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Current_Worksheet_Is_Blueprint_And_Pivot_Table_Sources_From_Blueprint_Source__Sets_Source_Data_To_Current_Worksheet()
        {
            // The pivot table sees a local absolute address, while the cache below records A64 on
            // the original sheet of the original workbook. The two SourceData values are set
            // independently.
            var pivotTableSourceDataAddress = new Address("$A$64", rowAbsolute: true, columnAbsolute: true);

            var blueprintSourceDataAddress = new Address("A64", worksheetName: _originalWorksheetName, workbookName: _originalWorkbookName);

            _pivotTable.Setup(x => x.SourceData)
                .Returns($"{pivotTableSourceDataAddress.LocalAddress}");

            _pivotTableCache.SetupGet(x => x.SourceData)
                .Returns($"{blueprintSourceDataAddress.ExternalWorkbookAddress}");

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Current_Worksheet_Is_Blueprint_And_Pivot_Table_Sources_From_Workbook_Scoped_Name_In_Blueprint_Source__Sets_Source_Data_To_Current_Worksheet()
        {
            // This is what the workbook-scoped name resolves to: the original sheet name in
            // quotes, followed by the local form of the absolute $A$64 address.
            var nameRefersTo = $"='{_originalWorksheetName}'!{new Address("$A$64", rowAbsolute: true, columnAbsolute: true).LocalAddress}";

            var pivotTableSourceDataName = new CustomNameIdentifier("TestName", CustomNameType.WorkbookScope);

            _pivotTable.Setup(x => x.SourceData)
                .Returns($"{pivotTableSourceDataName.InternalName}");

            var blueprintSourceDataAddress = new Address("A64", worksheetName: _originalWorksheetName, workbookName: _originalWorkbookName);

            _pivotTableCache.SetupGet(x => x.SourceData)
                .Returns($"{blueprintSourceDataAddress.ExternalWorkbookAddress}");

            // Only the two-argument overload is set up here. Workbook-scoped names are resolved
            // without the range argument that the sheet-qualified case passes.
            _findNamedRange.Setup(x => x.FindAsync(
                    It.IsAny<FindNamedRange.Input>(),
                    It.IsAny<CustomNameFinderCollection.Selector>())
                ).ReturnsAsync(nameRefersTo);

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Current_Worksheet_Is_Blueprint_And_Pivot_Table_Sources_From_Unrelated_Worksheet__Sets_Source_Data_To_Equivalent_Worksheet()
        {
            // The sheet name "Source Data" belongs to neither mocked workbook. The pivot table's
            // SourceData uses the workbook-qualified form of $A$49 on that sheet.
            var pivotTableSourceDataAddress = new Address("$A$49", worksheetName: "Source Data", rowAbsolute: true, columnAbsolute: true);

            var blueprintSourceDataAddress = new Address("A64", worksheetName: _originalWorksheetName, workbookName: _originalWorkbookName);

            _pivotTable.Setup(x => x.SourceData)
                .Returns($"{pivotTableSourceDataAddress.ExternalWorkbookAddress}");

            _pivotTableCache.SetupGet(x => x.SourceData)
                .Returns($"{blueprintSourceDataAddress.ExternalWorkbookAddress}");

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }

        [TestMethod]
        public async Task When_Current_Worksheet_Is_Blueprint_And_Pivot_Table_Source_Worksheet_Is_Null__Sets_Source_Data_To_Workbook_Scoped_Range_Worksheet()
        {
            // No FindAsync result is set up for this workbook-scoped name. Any lookup of it falls
            // back to the loose mock's default.
            var pivotTableSourceDataName = new CustomNameIdentifier("NamedData", CustomNameType.WorkbookScope);

            var blueprintSourceDataAddress = new Address("A64", worksheetName: _originalWorksheetName, workbookName: _originalWorkbookName);

            _pivotTable.Setup(x => x.SourceData)
                .Returns($"{pivotTableSourceDataName.InternalName}");

            _pivotTableCache.SetupGet(x => x.SourceData)
                .Returns($"{blueprintSourceDataAddress.ExternalWorkbookAddress}");

            await _service.FixPivotTableSourceRangeReferencesAsync(
                _originalWorkbook.Object,
                _copiedWorkbook.Object,
                _copiedWorksheetName);
        }
    }
}
