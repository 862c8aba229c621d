/*
 * Tests the zero-or-blank check against the real range iterator. Values come from a one-row
 * `object[,]` held by a single inner range. That range is reached through the outer range's Areas.
 * The cases cover zeros as double, int and numeric strings, blanks mixed in, a range of blanks
 * only, and one non-numeric string.
 */
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    [TestClass]
    public class DoesRangeOnlyContainZeroAndBlankValuesTests : AutoMockingTestsBase
    {
        private readonly Mock<Range> _range;
        private readonly DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank _service;

        /// <summary>
        /// The real iterator is used, so the tests exercise how Value2 arrays are walked as well as
        /// the zero and blank rules.
        /// </summary>
        public DoesRangeOnlyContainZeroAndBlankValuesTests() : base(builder => builder.RegisterSingleton<IterateRangeValuesService, IIterateRangeValues>())
        {
            _range = new Mock<Range>();
            _service = Mocker.Create<DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank>();
        }

        /// <summary>
        /// The outer range only provides Areas. The values sit on a separate inner range mock,
        /// which is the one area returned.
        /// </summary>
        private void SetupValues(object[,] values)
        {
            var rangeMock = new Mock<Range>();

            _range.GetterReturnsMock<Areas, Range>(x => x.Areas)
                  .Setup(x => x.GetEnumerator())
                  .Returns(new[] { rangeMock.Object }.GetEnumerator());

            rangeMock.Setup(x => x.Value2)
                     .Returns(values);
        }

        [TestMethod]
        public void Returns_True_If_Range_Only_Contains_Zero_Like_Values()
        {
            // The strings "0" and "0.0" count as zero because they are parsed as numbers, not
            // compared as text.
            SetupValues(new object[,] {{0d, 0, "0", "0.0" }});

            _service.DoesSatisfy(_range.Object)
                    .Should()
                    .BeTrue();
        }

        [TestMethod]
        public void Returns_True_If_Range_Contains_Mixed_Zero_And_Blanks()
        {
            SetupValues(new object[,] {{0d, 0, "0", "0.0", null, string.Empty }});

            _service.DoesSatisfy(_range.Object)
                    .Should()
                    .BeTrue();
        }

        [TestMethod]
        public void Returns_False_If_Range_Contains_Only_Blanks()
        {
            // Blanks alone give false, because nothing in the range sets the "at least one zero"
            // flag.
            SetupValues(new object[,] {{string.Empty }});

            _service.DoesSatisfy(_range.Object)
                    .Should()
                    .BeFalse();
        }

        [TestMethod]
        public void Returns_False_If_Range_Contains_Non_Zero_Or_Blank_Valuies()
        {
            // The trailing "foo" is neither zero nor blank, so the earlier zeros and blanks cannot
            // make the result true.
            SetupValues(new object[,] {{0d, 0, "0", "0.0", null, string.Empty, "foo" }});

            _service.DoesSatisfy(_range.Object)
                    .Should()
                    .BeFalse();
        }
    }
}
