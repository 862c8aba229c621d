/*
 * Checks Sanitize on one string that mixes disallowed characters and runs of spaces.
 */
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Tests
{
	[TestClass]
	public class SanitizeWorksheetNameServiceTests : AutoMockingTestsBase
	{
		private readonly SanitizeWorksheetNameService _service;

		public SanitizeWorksheetNameServiceTests()
		{
			_service = Mocker.Create<SanitizeWorksheetNameService>();
		}

		[TestMethod]
		public void Replaces_Disallowed_Characters_With_Spaces_And_Squashes_Multiple_Spaces()
		{
			// Replacing \ ? * [ ] with spaces leaves runs such as the four spaces after b, and
			// each run collapses to one, giving single-spaced letters.
			var unsanitizedName = @"a\?b    c*d[e ]f";
			var sanitizedName = "a b c d e f";

			_service.Sanitize(unsanitizedName)
				.Should().Be(sanitizedName);
		}
	}
}
