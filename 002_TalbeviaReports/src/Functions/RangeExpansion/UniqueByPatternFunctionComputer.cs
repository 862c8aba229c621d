/*
 * Reduces one column of a worksheet range to the characters at positions marked '#' in a pattern,
 * then returns the distinct rows. ValidateArguments runs first and returns the zero-based column
 * and the pattern with separators removed. Compute then overwrites each cell of that column with
 * the extracted characters and deduplicates whole rows. For example, pattern "##-??-#" becomes
 * "##??#", and cell "10-20-3" normalizes to "10203" and becomes "103".
 */
using System.Linq;
using ExcelDna.Integration;
using System.Text;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    public class UniqueByPatternFunctionComputer : IUniqueByPatternFunctionComputer
    {
        /// <summary>
        /// Separators are stripped from both the pattern and the values, so they never count as
        /// positions.
        /// </summary>
        public const char InclusionCharacter = '#';
        public const char OmissionCharacter = '?';
        public const char SegmentSeparatorCharacter = '-';

        public UniqueByPatternFunctionComputer(IIsArgumentMissing isArgumentMissing,
            IEnsureArgumentSpecified ensureArgumentSpecified,
            IEnsureArgumentInteger ensureArgumentInteger)
        {
            _isArgumentMissing = isArgumentMissing;
            _ensureRequiredArgumentSpecified = ensureArgumentSpecified;
            _ensureArgumentInteger = ensureArgumentInteger;
        }

        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly IEnsureArgumentSpecified _ensureRequiredArgumentSpecified;
        private readonly IEnsureArgumentInteger _ensureArgumentInteger;

        public object[,] Compute(IFunctionArgument<object[,]> range, IFunctionArgument<string> patternArgument, IFunctionArgument<object> columnIndexArgument)
        {
            var (columnIndex, pattern) = ValidateArguments(range, patternArgument, columnIndexArgument);
            // Cells are rewritten in place in range.Value, so the argument's array is changed as
            // well as returned.
            for (var row = 0; row < range.Value.GetLength(0); row++)
            {
                var value = NormalizeSourceValue(range.Value[row, columnIndex]);

                var segmentBuilder = new StringBuilder();
                // Validation guarantees no value is longer than the pattern, so ElementAtOrDefault
                // never runs past the pattern's end here.
                for (var column = 0; column < value.Length; column++)
                {
                    if (pattern.ElementAtOrDefault(column) == InclusionCharacter)
                        segmentBuilder.Append(value[column]);
                }
                range.Value[row, columnIndex] = segmentBuilder.ToString();
            }

            // Whole rows are compared, so rows with equal extracted text but different other
            // columns stay separate; Distinct keeps the first occurrence in row order.
            return range.Value.ByRow().Distinct(ObjectArrayEqualityComparer.Instance).AsObjectMatrix();
        }

        private (int columnIndex, string pattern) ValidateArguments(IFunctionArgument<object[,]> range,
            IFunctionArgument<string> patternArgument,
            IFunctionArgument<object> columnIndexArgument)
        {
            _ensureRequiredArgumentSpecified.EnsureSpecified(range);
            _ensureRequiredArgumentSpecified.EnsureSpecified(patternArgument);
            // The trim happens after separators are removed, so " ##-?? " becomes "##??" before
            // the character check.
            patternArgument = patternArgument.WithNewValue(patternArgument.Value.RemoveAllOccurrencesOf(SegmentSeparatorCharacter).Trim());

            // The user-facing index is 1-based and defaults to the first column when omitted.
            var columnIndex = 1;
            if (!_isArgumentMissing.IsMissing(columnIndexArgument))
                columnIndex = _ensureArgumentInteger.EnsureInteger(columnIndexArgument);

            if (columnIndex <= 0)
                throw new TalbeviaFunctionArgumentException(columnIndexArgument.Name, 
                    Resources.InvalidColumnIndexP0ShouldBePositive.Format(columnIndex));

            var numberOfColumnsInRange = range.Value.GetLength(1);
            if (columnIndex > numberOfColumnsInRange)
                throw new TalbeviaFunctionArgumentException(columnIndexArgument.Name, 
                    Resources.InvalidColumnIndexP0SourceRangeOnlyHasP1Columns.Format(columnIndex, numberOfColumnsInRange));

            // Converts to the zero-based index used for array access, which is safe after the
            // range checks above.
            columnIndex--;

            // An empty pattern passes this check but fails the next one, which requires at least
            // one '#'.
            if (!patternArgument.Value.All(x => x.IsEqualToOneOf(OmissionCharacter, InclusionCharacter)))
                throw new TalbeviaFunctionArgumentException(patternArgument.Name, 
                    Resources.PatternCanOnlyConsistOfOmissionP0InclusionP1AndSeparatorP2Characters.Format(OmissionCharacter, InclusionCharacter, SegmentSeparatorCharacter));

            if (!patternArgument.Value.Any(x => x == InclusionCharacter))
                throw new TalbeviaFunctionArgumentException(patternArgument.Name, 
                    Resources.PatternP0ShouldContainAtLeastOneInclusionCharacterP1.Format(patternArgument.Value, InclusionCharacter));

            // This is a lazy sequence, so the column is normalized again for each of the two
            // length checks.
            var normalizedValues = range.Value.ColumnAt(columnIndex).Select(NormalizeSourceValue);

            var lastInclusionCharacterIndex = patternArgument.Value.LastIndexOf(InclusionCharacter);
            // The last '#' must fall inside every value; with pattern "#?#", the last index is 2,
            // so values need at least 3 characters.
            var tooShortValue = normalizedValues.FirstOrDefault(x => x.Length < lastInclusionCharacterIndex + 1);
            if (tooShortValue != null)
                throw new TalbeviaFunctionArgumentException(patternArgument.Name, 
                    Resources.ElementP0HasLengthP1ButInclusionCharacterP2InPatternP3IsAtPositionP4.Format(tooShortValue, tooShortValue.Length, InclusionCharacter,
                        patternArgument.Value, lastInclusionCharacterIndex + 1));

            // Together with the previous check, this bounds lengths; with pattern "#?#?", values
            // of length 3 or 4 are accepted.
            var tooLongValue = normalizedValues.FirstOrDefault(x => x.Length > patternArgument.Value.Length);
            if (tooLongValue != null)
                throw new TalbeviaFunctionArgumentException(patternArgument.Name, 
                    Resources.ElementP0HasLengthP1ButPatternP2HasLengthP3.Format(tooLongValue, tooLongValue.Length, patternArgument.Value, patternArgument.Value.Length));

            return (columnIndex, patternArgument.Value);
        }

        /// <summary>
        /// Removes every '-' and leading whitespace, matching the pattern's treatment; trailing
        /// whitespace remains and counts toward the length.
        /// </summary>
        private static string NormalizeSourceValue(object x)
        {
            return x.ToString().Replace($"{SegmentSeparatorCharacter}", string.Empty).TrimStart();
        }
    }
}
