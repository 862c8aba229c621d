/*
 * Unit tests for GetFormulasAndConstants, run against auto-mocked collaborators. Each test scripts
 * the special-cell lookups for formulas and constants on one selection mock. The spill cases also
 * enable dynamic arrays and supply spill info per cell. Each test then checks that Find hands back
 * the exact instance produced by the scripted union, the single non-null lookup, or null. BeSameAs
 * compares references, so any wrapping or copying of the result by the service fails these tests.
 */
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Excel = Microsoft.Office.Interop.Excel;


namespace Talbevia.Reports.ExcelInterop.Ranges
{
    [TestClass]
    public class GetFormulasAndConstantsTests : AutoMockingTestsBase
    {
        /// <summary>
        /// A plain mock rather than a container one, because the selection is the argument given to
        /// Find, not a dependency the service receives.
        /// </summary>
        private readonly Mock<Excel.Range> _range;
        private readonly Mock<IGetRangeUnion> _getRangeUnion;
        private readonly Mock<IGetRangeIntersection> _getRangeIntersection;
        private readonly Mock<IGetSpecialCells> _getSpecialCells;
        private readonly Mock<IAreDynamicArraysSupported> _areDynamicArraysSupported;
        private readonly Mock<IGetSpillInfo> _getSpillInfo;
        private readonly GetFormulasAndConstants _service;

        public GetFormulasAndConstantsTests()
        {
            _range = new Mock<Excel.Range>();
            _getRangeUnion = Mocker.Mock<IGetRangeUnion>();
            _getRangeIntersection = Mocker.Mock<IGetRangeIntersection>();
            _getSpecialCells = Mocker.Mock<IGetSpecialCells>();
            _areDynamicArraysSupported = Mocker.Mock<IAreDynamicArraysSupported>();
            _getSpillInfo = Mocker.Mock<IGetSpillInfo>();

            // Built by the same container the mocks above came from, so the service's constructor
            // receives exactly these mock objects and their setups take effect.
            _service = Mocker.Create<GetFormulasAndConstants>();
        }

        [TestMethod]
        public void Returns_Union_Of_Formulas_And_Constants_Special_Cell_Ranges()
        {
            // Each lookup returns its own mock range, so the GetUnion setup below only matches
            // when the service passes the formulas result first and the constants result second.
            var formulas = _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .ReturnsMock().Object;

            var constants = _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .ReturnsMock().Object;

            var union = _getRangeUnion
                .Setup(x => x.GetUnion(formulas, constants))
                .ReturnsMock().Object;

            _service.Find(_range.Object).Should().BeSameAs(union);
        }

        [TestMethod]
        public void When_Only_Formulas_Are_Present_Returns_Them()
        {
            var formulas = _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .ReturnsMock().Object;

            // A null constants lookup stands for no constant cells; the service must then hand
            // back the formulas range itself rather than a union.
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .Returns<Excel.Range>(null);

            _service.Find(_range.Object).Should().BeSameAs(formulas);
        }


        [TestMethod]
        public void When_Only_Constants_Are_Present_Returns_Them()
        {
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .Returns<Excel.Range>(null);

            var constants = _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .ReturnsMock().Object;

            _service.Find(_range.Object).Should().BeSameAs(constants);
        }

        [TestMethod]
        public void When_Neither_Formulas_Nor_Constants_Are_Present_Returns_Null()
        {
            // Both lookups return null, which models a selection with no formulas and no
            // constants; the result must be null too.
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .Returns<Excel.Range>(null);

            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .Returns<Excel.Range>(null);

            _service.Find(_range.Object).Should().BeNull();
        }

        [TestMethod]
        public void Includes_Spilling_Ranges_Of_Formula_Cells_Intersected_With_Selection()
        {
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .Returns<Excel.Range>(null);
            // Dynamic arrays are reported as supported so that the spill path is exercised.
            _areDynamicArraysSupported.Setup(x => x.AreDynamicArraysSupported).Returns(true);

            var formulas = _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .ReturnsNullableMock();
            
            // Two formula cells are enumerated from the formulas range; only the second gets spill
            // info below, so the first adds nothing to the expected union.
            var firstFormula = Mock.Of<Excel.Range>();
            var secondFormulaWithSpill = Mock.Of<Excel.Range>();
            formulas
                .GetterReturnsMock(x => x.Cells)
                .SetupEnumerable(new[] { firstFormula, secondFormulaWithSpill });

            var secondFormulaSpillRange = Mock.Of<Excel.Range>();
            _getSpillInfo
                .Setup(x => x.Find(secondFormulaWithSpill))
                .Returns(new SpillInfo(null, secondFormulaSpillRange));

            var intersection = Mock.Of<Excel.Range>();
            // The spill range is intersected with the original selection, not the formulas range,
            // so only spilled cells inside the selection are kept.
            _getRangeIntersection
                .Setup(x => x.GetIntersection(_range.Object, secondFormulaSpillRange))
                .Returns(intersection);

            // Expected result: the formulas range united with that intersection.
            var union = _getRangeUnion
                .Setup(x => x.GetUnion(formulas.Object, intersection))
                .ReturnsMock().Object;

            _service.Find(_range.Object).Should().BeSameAs(union);
        }

        [TestMethod]
        public void Includes_Spilling_Ranges_Of_Selection_Intersected_With_Selection()
        {
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeConstants))
                .Returns<Excel.Range>(null);
            _areDynamicArraysSupported.Setup(x => x.AreDynamicArraysSupported).Returns(true);
            
            _getSpecialCells
                .Setup(x => x.Find(_range.Object, Excel.XlCellType.xlCellTypeFormulas))
                .Returns<Excel.Range>(null);

            // Here both lookups are null and the selection itself reports a spill whose range is
            // the selection, so the spill ranges come from the selection's own cells.
            _getSpillInfo
                .Setup(x => x.Find(_range.Object))
                .Returns(new SpillInfo(null, _range.Object));

            var firstRangeCell = Mock.Of<Excel.Range>();
            var secondRangeCellWithSpill = Mock.Of<Excel.Range>();
            
            _range
                .GetterReturnsMock(x => x.Cells)
                .SetupEnumerable(new[] { firstRangeCell, secondRangeCellWithSpill });

            var secondCellSpillRange = Mock.Of<Excel.Range>();
            _getSpillInfo
                .Setup(x => x.Find(secondRangeCellWithSpill))
                .Returns(new SpillInfo(null, secondCellSpillRange));

            var intersection = Mock.Of<Excel.Range>();
            _getRangeIntersection
                .Setup(x => x.GetIntersection(_range.Object, secondCellSpillRange))
                .Returns(intersection);

            // With no formulas or constants, GetUnion is expected with the intersection as its
            // only argument.
            var union = _getRangeUnion
                .Setup(x => x.GetUnion(intersection))
                .ReturnsMock().Object;

            _service.Find(_range.Object).Should().BeSameAs(union);
        }
    }
}
