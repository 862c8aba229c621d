/*
 * Recognises and parses blueprint syntax in a worksheet selection entry: a worksheet name followed
 * by one or two bracketed groups. The first group lists custom column names separated by commas.
 * The optional second group gives a name template for the copies; without it, a default template
 * is built from the source name and the column names.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution
{
    public class BlueprintWorksheetSyntaxParser : ITryParseAsBlueprint
    {
        /// <summary>
        /// Group 1 is the text before the first bracket, group 2 is the content of the first
        /// bracket, and group 4 is the content of the optional second bracket. No part may contain
        /// brackets itself, so "A[b[c]]" does not match.
        /// </summary>
        private static readonly Regex _blueprintRegex = new Regex(
            @"^\s*([^\[\]]*)\s*\[\s*([^\[\]]*)\s*\](\s*\[\s*([^\[\]]*)\s*\])?\s*$",
            RegexOptions.Compiled);

        public bool IsBlueprintWorksheetSyntax(string worksheetName)
        {
            return _blueprintRegex.IsMatch(worksheetName);
        }

        public IBlueprint TryParse(string blueprintSyntaxText)
        {
            var match = _blueprintRegex.Match(blueprintSyntaxText);
            if (!match.Success)
            {
                return null;
            }

            var sourceWorksheetName = match.Groups[1].Value.Trim();
            // "Sales[Region, Year]" gives ["region", "year"]: names are trimmed and lowercased,
            // and zero-length entries such as the one between ",," are dropped.
            var customColumnNames = match.Groups[2].Value.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().ToLower())
                .ToArray();

            string instantiatedWorksheetNameTemplate;
            // Group 4 succeeds only when the second bracket is present, as in
            // "Sales[Region][{region} report]", which gives the template "{region} report".
            if (match.Groups[4].Success)
            {
                instantiatedWorksheetNameTemplate = match.Groups[4].Value.Trim();
            }
            else
            {
                // By default set instantiated worksheet names to the same name as the source worksheet name, 
                // followed by all custom parameter names between curly braces 
                // (i.e. "Sheet1[param1]" becomes "Sheet1 {param1}")
                var worksheetNameTemplateSuffixFromCustomColumnNames = customColumnNames.Select(x => "{" + x + "}").JoinBy(" ");
                instantiatedWorksheetNameTemplate = sourceWorksheetName + " " + worksheetNameTemplateSuffixFromCustomColumnNames;
            }

            return new Blueprint(sourceWorksheetName, instantiatedWorksheetNameTemplate, customColumnNames);
        }
    }
}
