/*
 * Checks that the blueprint parser recognises the bracket syntax for worksheet names. It also
 * checks that the parser extracts the source name, column names and naming template, with and
 * without a custom template, and returns null for plain names.
 */
using Autofac;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Distribution;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Tests
{
	[TestClass]
	public class BlueprintWorksheetSyntaxParserTests : AutoMockingTestsBase
	{
		private readonly BlueprintWorksheetSyntaxParser _service;

		public BlueprintWorksheetSyntaxParserTests() : base(null)
		{
			_service = Mocker.Create<BlueprintWorksheetSyntaxParser>();
		}

		/// <summary>
		/// A name needs a first bracketed part and may have one more. '[qux]]' fails on its extra
		/// closing bracket, while an empty second part, as in '[fui][]', still matches.
		/// </summary>
		[DataRow("", false)]
		[DataRow("foo", false)]
		[DataRow("[bar", false)]
		[DataRow("[bar", false)]
		[DataRow("[baz]", true)]
		[DataRow("[qux]]", false)]
		[DataRow("[fui][]", true)]
		[DataRow("[le][doh]", true)]
		[DataRow("original[le][doh]", true)]
		[DataTestMethod]
		public void Correctly_Determines_Blueprint_Syntax(string source, bool expectedIsBlueprintSyntax)
		{
			BlueprintWorksheetSyntaxParser.IsBlueprintWorksheetSyntax(source).Should().Be(expectedIsBlueprintSyntax);
		}

		[TestMethod]
		public void Correctly_Parses_Blueprint_Syntax_With_Custom_Name_Template()
		{
			// Surrounding spaces and tabs are trimmed from every part, and empty comma entries are
			// dropped. The custom template keeps its original casing.
			const string source = "    profit and loss    [,,FOO,BAR   ,,BAZ,,]\t[ Custom {Foo} {Bar} {Baz} Name!\t\t]   \t";

			var actual = _service.TryParse(source);

			actual.Should().NotBeNull();
			actual.SourceWorksheetName.Should().Be("profit and loss");
			actual.WorksheetNameTemplate.Should().Be("Custom {Foo} {Bar} {Baz} Name!");
			actual.CustomColumnNames.Should().Equal("foo", "bar", "baz");
		}

		[TestMethod]
		public void Correctly_Parses_Blueprint_Syntax_Without_Custom_Name_Template()
		{
			const string source = "    profit and loss    [,,FOO,BAR   ,,BAZ,,]\t";

			var actual = _service.TryParse(source);

			actual.Should().NotBeNull();
			actual.SourceWorksheetName.Should().Be("profit and loss");
			// The default template appends each lowercased column as a placeholder after the
			// source name.
			actual.WorksheetNameTemplate.Should().Be("profit and loss {foo} {bar} {baz}");
			actual.CustomColumnNames.Should().Equal("foo", "bar", "baz");
		}

		[TestMethod]
		public void Correctly_Parses_Non_Blueprint_Syntax()
		{
			const string source = "this is not a blueprint";

			var actual = _service.TryParse(source);

			actual.Should().BeNull();
		}
	}
}
