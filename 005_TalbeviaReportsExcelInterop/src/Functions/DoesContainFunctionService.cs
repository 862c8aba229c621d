/*
 * Reports whether a formula calls a given function by matching the name plus an opening
 * parenthesis, case-insensitively, with no letter directly before it.
 */
using System.Text.RegularExpressions;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public class DoesContainFunctionService : IDoesContainFunctionService
    {
        public bool DoesContainFunction(string rangeFormula, string functionName)
        {
            // For example, "SUM" matches "=sum(A1)" but not "=XSUM(A1)".
            return Regex.IsMatch(rangeFormula, @"(?<![A-Za-z]+)" + Regex.Escape(functionName + "("), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }
    }
}
