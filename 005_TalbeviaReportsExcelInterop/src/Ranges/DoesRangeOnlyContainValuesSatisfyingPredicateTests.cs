/*
 * Runs the predicate service over a mocked Excel range, using the real `IterateRangeValuesService`
 * to walk it. The test predicate accepts only null. Each test supplies a Value2 array, so the
 * result depends only on whether every element is null.
 */
using System.Collections;
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Moq.Sequences;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    [TestClass]
    public class DoesRangeOnlyContainValuesSatisfyingPredicateTests : AutoMockingTestsBase
    {
        private readonly Mock<Range> _rangeMock;
        private readonly DoesRangeOnlyContainValuesSatisfyingPredicate _service;

        private bool DoesSatisfyPredicateForTests(object value)
        {
            return value == null;
        }

        /// <summary>
        /// The real iterator is registered as a singleton, so the service walks the mocked values
        /// rather than a mocked iteration.
        /// </summary>
        public DoesRangeOnlyContainValuesSatisfyingPredicateTests() : base(builder => builder.RegisterSingleton<IterateRangeValuesService, IIterateRangeValues>())
        {
            _rangeMock = new Mock<Range>();

            // The Areas collection yields the same range mock, so the iterator reads its values
            // from the Value2 set up in each test.
            _rangeMock.Setup(x => x.Areas)
                      .ReturnsMock<Areas, Range>()
                      .Setup(x => x.GetEnumerator())
                      .Returns(GetAreasEnumerator);

            _service = Mocker.Create<DoesRangeOnlyContainValuesSatisfyingPredicate>(Autofac.TypedParameter.From<System.Func<object, bool>>(DoesSatisfyPredicateForTests));
        }

        [TestMethod]
        public void When_Cells_All_Satisfy_Predicate_Returns_True()
        {
            // A new 2×4 object array holds eight nulls, and every one passes the null-only
            // predicate.
            _rangeMock.SetupGet(x => x.Value2)
                      .Returns(new object[2, 4]);

            _service.DoesOnlyContainValuesSatisfyingPredicate(_rangeMock.Object)
                    .Should().Be(true);
        }

        [TestMethod]
        public void When_At_Least_One_Cell_Does_Not_Satisfy_Predicate_Returns_False()
        {
            object[,] values = new object[2, 4];
            // One non-null cell among eight is enough to fail the predicate and give false.
            values[1, 1] = 42;

            _rangeMock.SetupGet(x => x.Value2)
                      .Returns(values);

            _service.DoesOnlyContainValuesSatisfyingPredicate(_rangeMock.Object)
                    .Should().Be(false);
        }

        /// <summary>
        /// Passed to Returns as a method group, so every enumeration of Areas gets a fresh
        /// enumerator.
        /// </summary>
        private IEnumerator GetAreasEnumerator()
        {
            return new[]
                   {
                       _rangeMock.Object,
                   }.GetEnumerator();
        }
    }
}
