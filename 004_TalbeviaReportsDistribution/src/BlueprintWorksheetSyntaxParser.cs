/*
 * Recognises worksheet names written as a source name followed by one or two bracketed parts and
 * turns them into a Blueprint, returning null when the name does not fit that form.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution
{
	public class BlueprintWorksheetSyntaxParser : ITryParseAsBlueprint
	{
		/// <summary>
		/// Group 1 is the source name, group 2 the comma list of columns and group 4 the optional
		/// template. Brackets are barred inside every part, so '[qux]]' fails, while '[fui][]'
		/// matches with an empty template.
		/// </summary>
		private static readonly Regex _blueprintRegex = new Regex(@"^\s*([^\[\]]*)\s*\[\s*([^\[\]]*)\s*\](\s*\[\s*([^\[\]]*)\s*\])?\s*$", RegexOptions.Compiled);

		/// <remarks>Internal for testing.</remarks>
		public static bool IsBlueprintWorksheetSyntax(string worksheetName) => _blueprintRegex.IsMatch(worksheetName);

		public IBlueprint TryParse(string blueprintSyntaxText)
		{
			var match = _blueprintRegex.Match(blueprintSyntaxText);

			if (!match.Success)
			{
				return null;
			}

			var originalWorksheetName = match.Groups[1].Value.Trim();

			// For example, ',,FOO,BAR   ,,BAZ,,' yields foo, bar and baz.
			var customColumnNames = match.Groups[2].Value.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToLowerInvariant()).ToArray();

			string worksheetNameTemplate;

			if (match.Groups[4].Success)
			// The user specified a custom naming "template"
			{
				worksheetNameTemplate = match.Groups[4].Value.Trim();
			}
			else
			// The user didn't specify a custom naming template; generate a default one
			{
				var genericWildcardParameters = customColumnNames.Select(x => $"{{{x}}}").JoinBy(" ");
				worksheetNameTemplate = $"{originalWorksheetName} {genericWildcardParameters}";
			}

			return new Blueprint(originalWorksheetName, worksheetNameTemplate, customColumnNames);
		}
	}
}
