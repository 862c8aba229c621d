/*
 * Replaces each of / \ ? * [ ] with a space, then collapses any run of two or more whitespace
 * characters into a single space; the length is not limited.
 */
using System.Text.RegularExpressions;

namespace Talbevia.Reports.ExcelInterop
{
	public class SanitizeWorksheetNameService : ISanitizeWorksheetName
	{
		public string Sanitize(string name)
		{
			var disallowedCharactersRegex = new Regex(@"[/\\\?\*\[\]]", RegexOptions.Compiled);
			var squashSpacesRegex = new Regex(@"\s{2,}", RegexOptions.Compiled);

			var disallowedCharactersReplaced = disallowedCharactersRegex.Replace(name, " ");
			var multipleSpacesReplaced = squashSpacesRegex.Replace(disallowedCharactersReplaced, " ");

			return multipleSpacesReplaced;
		}
	}
}
