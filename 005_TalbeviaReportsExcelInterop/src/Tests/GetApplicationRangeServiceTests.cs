/*
 * Tests GetApplicationRangeService.Get. A raw range is returned unchanged, and both a null result
 * and a COM "name not found" error are reported as NoApplicationRangeByReferenceException.
 * IGetApplicationRangeRaw and ISpecializeComException are mocks injected through the auto-mocker.
 */
using System;
using System.Runtime.InteropServices;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Tests
{
    [TestClass]
    public class GetApplicationRangeServiceTests : AutoMockingTestsBase
    {
        private readonly Mock<IGetApplicationRangeRaw> _rawGetRangeMock;
        private readonly Mock<ISpecializeComException> _specializeComExceptionMock;
        private readonly GetApplicationRangeService _service;

        private const string _rangeReference = "range-reference";

        public GetApplicationRangeServiceTests()
        {
            _rawGetRangeMock = Mocker.Mock<IGetApplicationRangeRaw>();
            _specializeComExceptionMock = Mocker.Mock<ISpecializeComException>();
            _service = Mocker.Create<GetApplicationRangeService>();
        }

        [TestMethod]
        public void Returns_Raw_Range_From_Application_When_It_Exists()
        {
            var rawRange = _rawGetRangeMock
                    .Setup(x => x.Get(_rangeReference))
                    .ReturnsMock<Range, IGetApplicationRangeRaw>()
                    .Object;

            // BeSameAs checks identity, so the service must return the raw object itself rather
            // than a wrapper.
            _service.Get(_rangeReference).Should().BeSameAs(rawRange);
        }

        [TestMethod]
        public void When_Raw_Range_Returns_Null_Throws()
        {
            _rawGetRangeMock
                .Setup(x => x.Get(_rangeReference))
                .Returns(null as Range);

            Assert.ThrowsException<NoApplicationRangeByReferenceException>(() => _service.Get(_rangeReference));
        }

        [TestMethod]
        public void When_Getting_Raw_Range_Throws_Com_Name_Not_Found_Converts_Thrown_Exception()
        {
            _rawGetRangeMock
                .Setup(x => x.Get(_rangeReference))
                .Throws<COMException>();
            _specializeComExceptionMock
                .Setup(x => x.Specialize(It.IsAny<COMException>()))
                .Returns(new NameNotFoundComException());

            Assert.ThrowsException<NoApplicationRangeByReferenceException>(() => _service.Get(_rangeReference));
        }
    }
}
