/*
 * Unit tests for GetRangeDigestService, which is expected to turn a range into a digest built from
 * its address and its values. The service asks IGetIntersectionWithWorksheetUsedRange for the
 * range's intersection with the used range and reads that intersection's areas. The constructor
 * maps _range1 and _range2 to separate intersection mocks, each with a single area that is the
 * range itself. Each test then overrides addresses or Value2 to check null handling, equal and
 * unequal digests, and which range's Areas is read.
 */
using Autofac.Extras.Moq;
using Microsoft.Office.Interop.Excel;
using Moq;
using Talbevia.Reports.Core.Tests;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;

namespace Talbevia.Reports.ExcelInterop
{
    [TestClass]
    public class GetRangeDigestServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<Range> _range1;
        private readonly Mock<Range> _range1IntersectionWithUsedRange;
        private readonly Mock<Range> _range2;
        private readonly Mock<Range> _range2IntersectionWithUsedRange;
        private readonly Mock<IGetRangeAddress> _getRangeAddress;
        private readonly Mock<IGetIntersectionWithWorksheetUsedRange> _getIntersectionWithUsedRange;

        private readonly GetRangeDigestService _service;

        public GetRangeDigestServiceTests()
        {
            _range1 = new Mock<Range>();
            _range2 = new Mock<Range>();
            _getRangeAddress = Mocker.Mock<IGetRangeAddress>();
            // Default address for _range1, so tests that never set one still get a known address.
            // _range2 has no address until a test sets one.
            _getRangeAddress.Setup(x => x.GetAddress(_range1.Object)).Returns("A1:B2");
            _getIntersectionWithUsedRange = Mocker.Mock<IGetIntersectionWithWorksheetUsedRange>();
            // ReturnsMock creates a new Range mock and makes Get return it for _range1. The mock
            // is kept in a field so tests can set its Value2 and verify its Areas.
            _range1IntersectionWithUsedRange = _getIntersectionWithUsedRange.Setup(x => x.Get(_range1.Object)).ReturnsMock<Range, IGetIntersectionWithWorksheetUsedRange>();
            _range2IntersectionWithUsedRange = _getIntersectionWithUsedRange.Setup(x => x.Get(_range2.Object)).ReturnsMock<Range, IGetIntersectionWithWorksheetUsedRange>();
            SetupSingleArea(_range1IntersectionWithUsedRange);
            SetupSingleArea(_range2IntersectionWithUsedRange);
            _service = Mocker.Create<GetRangeDigestService>();
        }

        private static void SetupSingleArea(Mock<Range> rangeMock)
        {
            // The Returns lambda builds a fresh enumerator on every call, so the Areas collection
            // can be enumerated more than once. Each enumeration yields only the range itself,
            // which makes the intersection a single area.
            rangeMock.Setup(x => x.Areas).ReturnsMock<Areas, Range>().Setup(x => x.GetEnumerator()).Returns(() => new[] { rangeMock.Object }.GetEnumerator());
        }

        [TestMethod]
        public void Returns_Null_When_Source_Range_Is_Null()
        {
            _service.GetRangeDigest(null).Should().Be(null);
        }

        [TestMethod]
        public void Returns_Null_When_Intersection_With_Used_Range_Is_Null()
        {
            // This setup matches any range, so the fresh mock on the next line also gets a null
            // intersection.
            _getIntersectionWithUsedRange.Setup(x => x.Get(It.IsAny<Range>())).Returns((Range)null);
            _service.GetRangeDigest(new Mock<Range>().Object).Should().Be(null);
        }

        [TestMethod]
        public void Returns_Non_Null_When_Intersection_With_Used_Range_Is_Not_Null_Even_If_Range_Only_Contains_Null_Values()
        {
            _getRangeAddress.Setup(x => x.GetAddress(_range1.Object)).Returns("A1:B2");
            // The intersection mock for _range1 stays non-null, so a digest is expected even
            // though the values set here are all nulls.
            _range1.SetupGet(x => x.Value2).Returns(new object[2, 1]);
            _service.GetRangeDigest(_range1.Object).Should().NotBe(null);
        }

        [TestMethod]
        public void Returns_Same_Digest_For_Equivalent_Ranges()
        {
            _getRangeAddress.Setup(x => x.GetAddress(_range1.Object)).Returns("A1:B2");
            _getRangeAddress.Setup(x => x.GetAddress(_range2.Object)).Returns("A1:B2");
            _range1IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(42);
            _range2IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(42);
            _service.GetRangeDigest(_range1.Object).Should().Be(_service.GetRangeDigest(_range2.Object));
        }

        [TestMethod]
        public void Returns_Same_Digest_For_Equivalent_Ranges_Even_If_They_Differ_By_Extra_Null_Values()
        {
            _getRangeAddress.Setup(x => x.GetAddress(_range1.Object)).Returns("A1:B2");
            _getRangeAddress.Setup(x => x.GetAddress(_range2.Object)).Returns("A1:B2");
            // A 2x2 array with 42 at the top left and nulls elsewhere must digest the same as the
            // scalar 42 at the same address. This means nulls must not change the digest.
            _range1IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(new object[,] { { 42, null }, { null, null } });
            _range2IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(42);
            _service.GetRangeDigest(_range1.Object).Should().Be(_service.GetRangeDigest(_range2.Object));
        }

        [TestMethod]
        public void Returns_Different_Digests_For_Ranges_At_Different_Addresses_Even_When_Values_Are_Same()
        {
            _getRangeAddress.Setup(x => x.GetAddress(_range1.Object)).Returns("A1:B2");
            // Only the address differs here ("A1:B2" against "C:C"), so the address alone must be
            // enough to change the digest.
            _getRangeAddress.Setup(x => x.GetAddress(_range2.Object)).Returns("C:C");
            _range1IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(42);
            _range2IntersectionWithUsedRange.SetupGet(x => x.Value2).Returns(42);
            _service.GetRangeDigest(_range1.Object).Should().NotBe(_service.GetRangeDigest(_range2.Object));
        }

        [TestMethod]
        [TestCategory("PublicRegression")]
        public void Does_Not_Iterate_Source_Range_Areas_But_Iterates_Its_Intersections_With_UsedRange()
        {
            _service.GetRangeDigest(_range1.Object);
            // Areas must be read on the intersection exactly once and never on the source range.
            // The source range can be a whole column such as "C:C".
            _range1.VerifyGet(x => x.Areas, Times.Never());
            _range1IntersectionWithUsedRange.VerifyGet(x => x.Areas, Times.Once());
        }
    }
}
