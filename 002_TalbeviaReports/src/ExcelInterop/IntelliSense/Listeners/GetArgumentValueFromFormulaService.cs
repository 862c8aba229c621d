using System;
using System.Text;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util.EnumerableExtensions;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class GetArgumentValueFromFormulaService : IGetArgumentValueFromFormula
    {
        private readonly ExcelDna.IntelliSense.IGetExcelListSeparator _getExcelListSeparator;

        public GetArgumentValueFromFormulaService(ExcelDna.IntelliSense.IGetExcelListSeparator getExcelListSeparator)
        {
            _getExcelListSeparator = getExcelListSeparator;
        }

        // This is a bit confusing:
        //
        // As we're reading the formula:
        //  - `currentNestingLevel` is the number of open braces at a given point.
        //  - `nestingLevelAtEnd` is number of open excessive braces.
        //
        // We are interested in processing only the formula arguments that are the plainest (not nested within other functions).
        // We thus need to find out which excess open braces there are, and we can then safely discount them during our actual processing.
        private int GetStartingIndexForProcessing(string formula)
        {
            int nestingLevelAtEnd = 0;
            // Counts every bracket, including any inside quoted text, so the result is the depth
            // still open at the end of the formula.
            formula.ForEach(character =>
            {
                if (character == '(') nestingLevelAtEnd++;
                if (character == ')') nestingLevelAtEnd--;
            });

            // The indexes in the formula will be one higher than those indicated by the IntelliSense!
            int currentNestingLevel = 0;
            int lastStartingIndexOfDesiredNestingLevel = 0;
            formula.ForEach((character, index) =>
            {
                if (character == '(')
                {
                    currentNestingLevel++;
                    if (currentNestingLevel == nestingLevelAtEnd)
                    {
                        lastStartingIndexOfDesiredNestingLevel = Math.Max(lastStartingIndexOfDesiredNestingLevel, index);
                    }
                }
                if (character == ')') currentNestingLevel--;
            });

            // An empty formula starts at 0; otherwise the result is one past the chosen "(", or 1
            // when no bracket qualifies.
            return formula.Length == 0 ? 0 : lastStartingIndexOfDesiredNestingLevel + 1;
        }

        public string GetArgumentValue(string formula, int? desiredArgumentIndex)
        {
            // Returns null for a missing formula or a missing or negative argument index.
            if (formula == null || desiredArgumentIndex is null or < 0) return null;

            var currentArgument = new StringBuilder();

            int startingIndex = GetStartingIndexForProcessing(formula);
            int currentArgumentIndex = 0;
            int bracketCount = 0;
            foreach (char character in formula.Substring(startingIndex))
            {
                if (character == '(') bracketCount++;
                if (character == ')') bracketCount--;

                // Only characters at the top level of the current call count, so separators inside
                // nested calls do not move the argument index.
                if (bracketCount == 0)
                {
                    if (character != _getExcelListSeparator.ListSeparator &&
                        currentArgumentIndex == desiredArgumentIndex)
                    {
                        currentArgument.Append(character);
                    }
                    if (character == _getExcelListSeparator.ListSeparator) currentArgumentIndex++;
                    // Stops once the wanted argument is complete, so later arguments are never
                    // scanned.
                    if (currentArgumentIndex > desiredArgumentIndex) break;
                }
            }

            // Null means the formula ended before the wanted argument began; an empty string means
            // the argument has started but is still blank.
            return currentArgumentIndex < desiredArgumentIndex ? null : currentArgument.ToString();
        }
    }
}
