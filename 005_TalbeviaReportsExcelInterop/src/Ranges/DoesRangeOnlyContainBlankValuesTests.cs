/*
 * Tests the blank-value check by swapping in the generic predicate service it builds on. The
 * injected factory records the predicate the service hands over. This lets the tests check
 * delegation through the mock and check the predicate itself on its own.
 */
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    [TestClass]
    public class DoesRangeOnlyContainBlankValuesTests : AutoMockingTestsBase
    {
        private readonly Mock<Range> _rangeMock;
        private readonly Mock<IDoesRangeOnlyContainValuesSatisfyingPredicate> _genericServiceMock;
        private readonly DoesRangeOnlyContainBlankValues _service;
        private System.Func<object, bool> _predicate;

        public DoesRangeOnlyContainBlankValuesTests()
        {
            _rangeMock = new Mock<Range>();
            _genericServiceMock = Mocker.Mock<IDoesRangeOnlyContainValuesSatisfyingPredicate>();
            // The factory argument replaces the real construction of the generic service: whatever
            // predicate is passed in is stored in _predicate, and the mock comes back. The
            // predicate test therefore depends on the service having called this factory by the
            // time the test body runs.
            _service = Mocker.Create<DoesRangeOnlyContainBlankValues>(Autofac.TypedParameter.From<System.Func<System.Func<object, bool>, IDoesRangeOnlyContainValuesSatisfyingPredicate>>(predicate => { SetPredicate(predicate); return _genericServiceMock.Object; }));
        }

        [TestMethod]
        public void Delegates_To_Generic_Service()
        {
            _genericServiceMock.Setup(x => x.DoesOnlyContainValuesSatisfyingPredicate(_rangeMock.Object))
                               .Returns(true);

            _service.DoesSatisfy(_rangeMock.Object)
                    .Should().BeTrue();
        }

        [TestMethod]
        public void Predicate_Checks_If_Value_Is_Blank()
        {
            // Numeric zeros of either type count as non-blank. Null, the empty string and a
            // whitespace-only string such as three tabs all count as blank.
            _predicate(0d).Should().BeFalse();
            _predicate(0).Should().BeFalse();
            _predicate(null).Should().BeTrue();
            _predicate(string.Empty).Should().BeTrue();
            _predicate("\t\t\t").Should().BeTrue();
        }

        private void SetPredicate(System.Func<object, bool> predicate)
        {
            _predicate = predicate;
        }
    }
}
