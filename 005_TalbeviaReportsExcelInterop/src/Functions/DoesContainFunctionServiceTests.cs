/*
 * Tests that DoesContainFunction finds a function name inside a formula only when it appears as a
 * whole name.
 */
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    [TestClass]
    public class DoesContainFunctionServiceTests : AutoMockingTestsBase
    {
        private readonly DoesContainFunctionService _service;
        private const string _functionName = "MYFUNCTION";
        public DoesContainFunctionServiceTests() : base(null, MockBehavior.Loose) {
            _service = Mocker.Create<DoesContainFunctionService>();
        }

        [TestMethod]
        public void Matches_Function_Exactly() {
            // Here the name appears nested as an argument of another call, and it still counts as
            // a match.
            _service.DoesContainFunction("=DOSTUFF(MYFUNCTION(A1,4,2))", _functionName).Should().BeTrue();
        }

        [TestMethod]
        public void Does_Not_Match_Another_Function_Which_Might_Contain_Passed() {
            // NOTMYFUNCTION ends with MYFUNCTION, yet the preceding letters make it a different
            // name, so it must not match.
            _service.DoesContainFunction("=DOSTUFF(NOTMYFUNCTION(\"01-2018\",-10))", _functionName).Should().BeFalse();
        }
    }
}
