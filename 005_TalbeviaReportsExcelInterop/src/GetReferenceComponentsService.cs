/*
 * Splits an Excel reference at its last '!' into a workbook filename, a worksheet name and the
 * unqualified remainder. The prefix is tried against three patterns, from most to least specific:
 * filename with a bracketed name and a sheet, filename alone, then sheet name alone. Optional
 * single quotes around the prefix are stripped.
 */
using System.Text.RegularExpressions;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetReferenceComponentsService: IGetReferenceComponents
    {
        /// <summary>
        /// Group 1 runs up to and including the ']' after an .xls, .xlsx or .xlsm name. Group 4 is
        /// the sheet name that follows.
        /// </summary>
        private readonly Regex _filenameWithWorksheetNameRegex = new Regex(@"^'?((.*)\.xls(x|m)?\])([^']+)'?$", RegexOptions.Compiled);
        private readonly Regex _filenameOnlyRegex = new Regex(@"^'?((.*)\.xls(x|m)?\]?)'?$", RegexOptions.Compiled);
        private readonly Regex _worksheetNameOnlyRegex = new Regex(@"^'?([^']+)'?$", RegexOptions.Compiled);

        public ReferenceComponentsInfo Get(string reference)
        {
            // Using the last '!' keeps any earlier '!' inside the prefix.
            var exclamationMarkPosition = reference.LastIndexOf('!');
            // With no '!', the whole string comes back as the unqualified reference.
            if (exclamationMarkPosition < 0) return new ReferenceComponentsInfo(null, null, reference);

            var unqualifiedReference = reference.Substring(exclamationMarkPosition + 1);
            var workbookWorksheetPart = reference.Substring(0, exclamationMarkPosition);

            var match = _filenameWithWorksheetNameRegex.Match(workbookWorksheetPart);
            if (match.Success) return new ReferenceComponentsInfo(match.Groups[1].Value, match.Groups[4].Value, unqualifiedReference);
            match = _filenameOnlyRegex.Match(workbookWorksheetPart);
            if (match.Success) return new ReferenceComponentsInfo(match.Groups[1].Value, null, unqualifiedReference);

            match = _worksheetNameOnlyRegex.Match(workbookWorksheetPart);
            if (match.Success) return new ReferenceComponentsInfo(null, match.Groups[1].Value, unqualifiedReference);

            // Reached when the prefix is empty, as in "!A1", because every pattern needs at least
            // one character.
            throw new UnexpectedReferenceFormatException(reference);
        }
    }
}
