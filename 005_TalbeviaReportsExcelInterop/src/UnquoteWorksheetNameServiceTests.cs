/*
 * Tests the unquoting service on a one-character value, on an unwrapped value, and on a wrapped
 * value with doubled inner quotes.
 */
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop {
  [TestClass]
  public class UnquoteWorksheetNameServiceTests : AutoMockingTestsBase {
    readonly UnquoteWorksheetNameService _service;

    public UnquoteWorksheetNameServiceTests() {
      _service = Mocker.Create<UnquoteWorksheetNameService>();
    }

    [TestMethod]
    public void Returns_The_Same_Value_When_It_Is_Too_Short() {
      // Unwrapping needs at least two characters, so a one-character input comes back unchanged.
      var text = "a";
      var expected = text;

      _service
        .UnquoteIfNeeded(text)
        .Should()
        .Be(expected);
    }

    [TestMethod]
    public void Returns_The_Same_Value_If_It_Is_Not_Wrapped() {
      var text = "FooBar";
      var expected = text;

      _service
        .UnquoteIfNeeded(text)
        .Should()
        .Be(expected);
    }

    [TestMethod]
    public void Unquotes_The_Value() {
      // Removing the outer quotes leaves ''Foo''s Bar''. Each doubled pair then collapses, giving
      // 'Foo's Bar', so the inner wrapping quotes survive.
      var text = "'''Foo''s Bar'''";
      var expected = "'Foo's Bar'";

      _service
        .UnquoteIfNeeded(text)
        .Should()
        .Be(expected);
    }
  }
}
